/*
 * Declares a service that shows a stage by type, with a scene name and a flag for loading that
 * scene. It also releases the game stage and raises stage-change and creation-progress events.
 */
using System;

namespace CalvaLor
{
    #region ==接口类和委托

	public interface IStageRunner : CalvaLor.IService
    {
        event EventHandler<CreateStageProgressChangeEventArgs> CreateStageProgressChange;

        event EventHandler<StageChangeEventArgs> StageChange;

        IStage CurrentStage { get; }

		void ShowStage(Type stageType, string sceneName, bool isloadScene, Action<IStage> addStageCallBack);
		void ReleaseGameStage();
    }
	#endregion
}
