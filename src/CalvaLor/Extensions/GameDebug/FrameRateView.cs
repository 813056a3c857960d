/*
 * Shows the frame rate and how far frames run past the target frame rate. Update adds each frame's
 * time and, when that time exceeds 1/targetFrameRate, also adds the excess. Once more than 0.3 s
 * has built up, updateReport prints the mean fps over those frames and resets only the fps window.
 * The overrun totals keep growing until resetOverInfo, which is bound to btn_reset.
 */
namespace CalvaLor.Extensions.GameDebug
{
	public class FrameRateView : UnityEngine.MonoBehaviour
	{
		private float deltaTime;
		private int deltaCounter;
		private float overTime;
		private float maxOverTime;
		private int overFrameCounter;
		private float updateRate = 0.3f;

		private UnityEngine.RectTransform rectTransform;

		public UnityEngine.UI.Text txt_fps;
		public UnityEngine.UI.Text txt_over;
		public UnityEngine.UI.Image background;
		public UnityEngine.UI.Button btn_reset;

		private void Awake()
		{
			rectTransform = transform as UnityEngine.RectTransform;
		}
		private void Start()
		{
			btn_reset.onClick.AddListener(resetOverInfo);
		}

		internal void setInteractable(bool v)
		{
			btn_reset.gameObject.SetActive(v);
			background.enabled = v;
		}

		private void resetOverInfo()
		{
			overFrameCounter = 0;
			overTime = 0;
			maxOverTime = 0;
		}

		private void Update()
		{
			var currFrameTime = UnityEngine.Time.deltaTime;

			deltaCounter++;
			overFrameCounter++;
			deltaTime += currFrameTime;

			// With no target (targetFrameRate -1 or 0) this is infinity and no frame counts as an
			// overrun.
			float expectTime = 1.0f / UnityEngine.Mathf.Max(0, UnityEngine.Application.targetFrameRate);
			if (currFrameTime > expectTime)
			{
				var currOver = currFrameTime - expectTime;
				maxOverTime = UnityEngine.Mathf.Max(maxOverTime, currOver);
				overTime += currOver;
			}

			if (deltaTime > updateRate)
			{
				updateReport();
			}
		}

		private void updateReport()
		{
			float frameTime = deltaTime / deltaCounter;
			float fps = 1.0f / frameTime;

			// Mean overrun per frame in milliseconds since the last reset. For example, a target
			// of 30 gives a 33.3 ms budget, and a 50 ms frame adds 16.7 ms of overrun.
			float overTimeAvg = overTime / overFrameCounter * 1000;
			if (txt_fps)
				txt_fps.text = fps.ToString("N1");
			if (txt_over)
				txt_over.text = overTime.ToString("N1") + "#" + overTimeAvg.ToString("N2") + "#" + maxOverTime.ToString("N2");

			deltaTime = 0;
			deltaCounter = 0;
		}
	}
}
