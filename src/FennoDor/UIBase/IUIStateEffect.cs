/*
 * Declares a UI effect whose active state can be read and set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FennoDor.UIBase
{
	public interface IUIStateEffect
	{
		bool Active{ get; set; }
	}
}
