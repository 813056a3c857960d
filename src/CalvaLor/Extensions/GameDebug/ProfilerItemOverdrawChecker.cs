/*
 * A debug toggle that switches the scene into an overdraw view and back. When switched on,
 * ApplySettings saves the lowest-depth camera's clear settings and sets them to solid black. It
 * swaps each Renderer's materials for clones of matRender that keep the original render queue, and
 * sets matUI on each UI Graphic outside this toggle's canvas. The label then shows how many
 * distinct original materials were found. Switching off, or destroying the item, restores
 * everything from the saved dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CalvaLor.Extensions.GameDebug
{
	public class ProfilerItemOverdrawChecker : BuiltinItem
	{
		public Toggle tog;
		public Text text;
		private string itemName;
		public Material matRender;
		public Material matUI;

		internal override Text getTextComponent()
		{
			return text;
		}

		// 事件发生时重载原有的材质

		private Dictionary<Renderer, Material[]> savedRenderMats = new Dictionary<Renderer, Material[]>();
		private Dictionary<CanvasRenderer, Material[]> savedUIMats = new Dictionary<CanvasRenderer, Material[]>();
		// 材质池，以renderQueue为HashKey
		private Dictionary<int, Material> overdrawMats = new Dictionary<int, Material>();
		private HashSet<Material> matSetCache = new HashSet<Material>();

		private Camera savedCamera;
		private Color savedColor;
		private CameraClearFlags savedFlag;

		/// <summary>
		/// Keeps one clone per render queue, so draw order is preserved: materials at queues 2000
		/// and 3000 map to two clones, and all materials at 2000 share one. A renderQueue of -1
		/// falls back to the shader's queue.
		/// </summary>
		public Material getOverdrawMat(Material mat)
		{
			int key = mat.renderQueue;
			if (key == -1) key = mat.shader.renderQueue;
			Material overDraw = null;
			if (!overdrawMats.TryGetValue(key, out overDraw))
			{
				overDraw = Instantiate(matRender);
				overDraw.renderQueue = key;
				overdrawMats.Add(key, overDraw);
			}
			return overDraw;
		}

		/// <summary>
		/// Restores the scene first, then destroys the clones made by getOverdrawMat.
		/// </summary>
		private void OnDestroy()
		{
			revertSettings();
			foreach (var m in overdrawMats.Values)
				Destroy(m);
		}
		public void Start()
		{
			// Captures the label that AddDebugItem set before activation, so the count can be
			// appended and later removed.
			itemName = text.text;
			tog.onValueChanged.AddListener(doSwitch);
		}


		private void revertSettings()
		{
			if (savedCamera)
			{
				savedCamera.backgroundColor = savedColor;
				savedCamera.clearFlags = savedFlag;
				savedCamera = null;
			}

			foreach (var kv in savedRenderMats)
			{
				if (kv.Key)
					kv.Key.sharedMaterials = kv.Value;
			}
			savedRenderMats.Clear();
			foreach (var kv in savedUIMats)
			{
				if (kv.Key)
				{
					kv.Key.materialCount = kv.Value.Length;
					for (int i = 0; i < kv.Value.Length; i++)
						kv.Key.SetMaterial(kv.Value[i], i);
				}
			}
			savedUIMats.Clear();
		}
		private int ApplySettings()
		{
			// 摄像机
			var cams = new List<Camera>(Camera.allCameras);
			// Sorts by ascending depth. The difference is scaled by 1000 and truncated, so depths
			// closer than 0.001 compare equal.
			cams.Sort((x, y) => (int)((x.depth - y.depth) * 1000));
			var firstCam = CollectionUtils.First(cams);
			if (firstCam)
			{
				savedCamera = firstCam;
				savedColor = firstCam.backgroundColor;
				savedFlag = firstCam.clearFlags;
				firstCam.clearFlags = CameraClearFlags.SolidColor;
				firstCam.backgroundColor = Color.black;
			}

			var canvas = tog.targetGraphic.canvas;

			matSetCache.Clear();
			savedRenderMats.Clear();
			savedUIMats.Clear();

			// 场景物体，使用自定义的 overdraw 材质
			var rens = FindObjectsOfType<Renderer>();
			foreach (var ren in rens)
			{
				var mats = ren.sharedMaterials;
				var nextMats = new Material[mats.Length];

				savedRenderMats.Add(ren, mats);
				for (int i = 0; i < mats.Length; i++)
				{
					var mat = mats[i];
					// An empty slot stays empty.
					if (mat == null) continue;
					matSetCache.Add(mat);
					nextMats[i] = getOverdrawMat(mat);
				}
				ren.sharedMaterials = nextMats;
			}
			// UI物体
			var graphs = FindObjectsOfType<Graphic>();
			foreach (var graph in graphs)
			{
				if (graph.canvas != canvas)
				{
					var cr = graph.canvasRenderer;
					var nextMats = new Material[cr.materialCount];
					// The array is filled with the original materials just before matUI replaces
					// each slot; revertSettings puts them back slot by slot.
					savedUIMats.Add(cr, nextMats);
					for (int i = 0; i < nextMats.Length; i++)
					{
						var mat = cr.GetMaterial(i);
						matSetCache.Add(mat);
						nextMats[i] = mat;
						cr.SetMaterial(matUI, i);
					}
				}
			}
			return matSetCache.Count;
		}

		private void doSwitch(bool b)
		{
			if (b)
			{
				var count = ApplySettings();
				text.text = itemName + "\n" + count;
			}
			else
			{
				revertSettings();
				text.text = itemName;
			}
		}
	}
}
