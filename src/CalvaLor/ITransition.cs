/*
 * Declares a transition that is initialized through an enumerator, shown, hidden, and told each
 * stage step. It raises events carrying a step, and its flags track preparation, loading and
 * enablement.
 */
using System.Collections;
using System.Collections.Generic;

namespace CalvaLor
{
	public delegate void TransitionHandler( STAGE_STEP step);
    
	public interface ITransition
	{
		bool IsPrepared { get; set; }

		bool Loaded { get; set; }

		bool Enable { get; set; }

		/// <summary>
		/// 显示的文本内容，继承接口的类应该负责显示内容的显示
		/// </summary>
		string txtContent { get; set; }

        bool OnlyNeedRealyTime { get; set; }

        float ShowAnimTime { get;}

		event TransitionHandler EventRaise;

		IEnumerator Initialize ();
		
		/// <summary>
		/// 显示
		/// </summary>
		void Show ();
		
		/// <summary>
		/// 隐藏
		/// </summary>
		void Hide ();

		void NotifyStageStep(STAGE_STEP step);
	}
}
