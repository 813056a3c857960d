/*
 * Base class for services started as a coroutine: Initialize runs the synchronous Initializing
 * hook, then waits on the subclass's BindService coroutine.
 */
using System.Collections;
using UnityEngine;

namespace CalvaLor
{
	public class ServiceBehaviour : TKBehaviour {
		public virtual IEnumerator Initialize()
		{
			Initializing();
			yield return BindService();
		}
		
		protected virtual IEnumerator BindService()
		{
			yield break;			
		}
		
		protected virtual void Initializing()
		{
		}
	}
}
