/*
 * Raises clickListener after clickTimes + 1 pointer releases, each within clickInterval seconds of
 * the one before. With the defaults, two releases within 0.8 s fire it.
 */
using System;

/// <summary>
/// 不阻挡事件传播的点击控件
/// </summary>
[UnityEngine.RequireComponent(typeof(UnityEngine.UI.Graphic))]
public class NoBlockClickHandler : NoBlockPointerHandler
{
	public int clickTimes = 1;
	public float clickInterval = 0.8f;
	private int clickCounter;
	private float pruvClickTime;


	public event System.Action clickListener;


	protected override void OnNoBlockPointerUp()
	{
		var now = UnityEngine.Time.realtimeSinceStartup;
		if (now - pruvClickTime < clickInterval)
		{
			clickCounter++;
		}
		else
		{
			// A release that comes too late starts a new sequence at zero.
			clickCounter = 0;
		}
		if (clickCounter >= clickTimes)
		{
			clickCounter = 0;
			pruvClickTime = 0;
			if (clickListener != null)
			{
				clickListener();
			}
		}
		else
		{
			pruvClickTime = now;
		}
	}
}
