/*
 * Lists the stage steps; their values count up from zero in declared order.
 */
namespace CalvaLor
{
	public enum STAGE_STEP
	{
		STAGE_STEP_INIT,
		STAGE_STEP_START,
		STAGE_STEP_LOAD_SCENE,
		STAGE_STEP_LOAD_CONTENT,
		STAGE_STEP_END,
		STAGE_STEP_HIDE,
		STAGE_STEP_SHOW
	}
}
