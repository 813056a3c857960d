/*
 * Extends the UI Image so that it draws with its own copy of one of two shared materials, picked
 * by the image type, which defaults to SPLIT_Alpha. The shared materials load lazily from
 * Resources once and are cached statically, and each instance clones one so its texture changes
 * stay local. Changing the type drops the clone, so the next material read builds a new one, and
 * each material update writes diffText into _DiffTex.
 */
using System;
using UnityEngine;
using UnityEngine.Sprites;

namespace UnityEngine.UI
{
	[AddComponentMenu("UI/FineImage", 0)]
	public class FineImage : Image
	{
		public enum ImgType
		{
			SPLIT_Alpha,
			DIFF_Color
		}

		public Texture diffText;

		public Material matFact;

		private Material mat;

		private FineImage.ImgType imgtype;

		private static Material Default_Alpha_Mat = null;

		private static Material Default_Color_Mat = null;

		public static Material getDefault_Alpha_Mat()
		{
			if (FineImage.Default_Alpha_Mat == null)
			{
				string text = "H_Material/alpha_mat";
				UnityEngine.Object @object = Resources.Load(text);
				if (@object == null)
				{
					Debug.LogError("matPath:" + text);
					// A failed load is not cached, so later calls retry it.
					return null;
				}
				FineImage.Default_Alpha_Mat = @object as Material;
				Debug.Log("new Default_Alpha_Mat");
			}
			return FineImage.Default_Alpha_Mat;
		}

		public static Material getDefault_Color_Mat()
		{
			if (FineImage.Default_Color_Mat == null)
			{
				string text = "H_Material/color_mat";
				UnityEngine.Object @object = Resources.Load(text);
				if (@object == null)
				{
					Debug.LogError("matPath:" + text);
					return null;
				}
				FineImage.Default_Color_Mat = @object as Material;
				Debug.Log("new Default_Color_Mat");
			}
			return FineImage.Default_Color_Mat;
		}

		public void setImgType(ImgType t)
		{
			this.imgtype = t;
			this.mat = null;
			Debug.Log(string.Concat(new object[]
			{
				"setImgType:",
				this.imgtype,
				" material:",
				base.material
			}));
		}

		public override Material material
		{
			get
			{
				if (this.mat == null)
				{
					ImgType imgType = this.imgtype;
					if (imgType != ImgType.SPLIT_Alpha)
					{
						if (imgType == ImgType.DIFF_Color)
						{
							this.mat = new Material(FineImage.getDefault_Color_Mat());
						}
					}
					else
					{
						this.mat = new Material(FineImage.getDefault_Alpha_Mat());
					}
				}
				return this.mat;
			}
		}

		protected override void UpdateMaterial()
		{
			base.UpdateMaterial();
			// Reading the overridden getter creates the per-instance clone on first use.
			if (this.material != null)
			{
				this.material.SetTexture("_DiffTex", this.diffText);
				Debug.Log("FineImage UpdateMaterial.SetTexture:" + (this.diffText == null ? "NULL" : this.diffText.name));
			}
		}
	}
}
