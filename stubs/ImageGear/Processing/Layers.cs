// Stand-in for the ImageGear imaging SDK: layered pages and their layers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using ImageGear.Core;

namespace ImageGear.Processing.Layers
{
	public class ImGearLayer
	{
		internal ImGearLayer()
		{
			Name = string.Empty;
			Visible = true;
		}

		public string Name { get; set; }
		public bool Visible { get; set; }
	}

	/// <summary>A layer holding an image page placed at Location with Opacity 0..255.</summary>
	public class ImGearImageLayer : ImGearLayer
	{
		public ImGearImageLayer(ImGearPage image)
		{
			Image = image;
			Opacity = 255;
		}

		public ImGearPage Image { get; private set; }
		public ImGearPoint Location { get; set; }
		public int Opacity { get; set; }
	}

	public class ImGearLayerCollection
	{
		internal readonly List<ImGearLayer> List = new List<ImGearLayer>();

		internal ImGearLayerCollection() { }

		public int Count { get { return List.Count; } }
		public ImGearLayer this[int index] { get { return List[index]; } }

		/// <summary>Adds the layer on top and returns its index.</summary>
		public int Add(ImGearLayer layer)
		{
			List.Add(layer);
			return List.Count - 1;
		}

		public void RemoveAt(int index)
		{
			List.RemoveAt(index);
		}
	}

	/// <summary>A page made of layers, the first at the bottom. Its image (and DIB) is the one the last Flatten drew; none before.</summary>
	public class ImGearLayeredPage : ImGearPage
	{
		public ImGearLayeredPage()
		{
			Layers = new ImGearLayerCollection();
		}

		public ImGearLayerCollection Layers { get; private set; }

		/// <summary>The image the last Flatten drew, or null before it; the display draws it.</summary>
		internal ImGearRasterPage Flat { get; private set; }

		/// <summary>Draws the visible image layers, bottom first, at their location and opacity into one
		/// transparent ARGB image reaching from 0,0 to the farthest layer's right and bottom edge.</summary>
		public void Flatten()
		{
			int width = 1, height = 1;
			foreach (ImGearLayer layer in Layers.List)
			{
				Bitmap pixels = VisiblePixels(layer);
				if (pixels == null) continue;
				ImGearPoint at = ((ImGearImageLayer)layer).Location;
				width = Math.Max(width, at.X + pixels.Width);
				height = Math.Max(height, at.Y + pixels.Height);
			}
			Bitmap result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(result))
			{
				g.Clear(Color.Transparent);
				foreach (ImGearLayer layer in Layers.List)
				{
					Bitmap pixels = VisiblePixels(layer);
					if (pixels == null) continue;
					ImGearImageLayer imageLayer = (ImGearImageLayer)layer;
					using (ImageAttributes attributes = new ImageAttributes())
					{
						ColorMatrix matrix = new ColorMatrix();
						matrix.Matrix33 = Math.Max(0, Math.Min(255, imageLayer.Opacity)) / 255f;
						attributes.SetColorMatrix(matrix);
						g.DrawImage(pixels, new Rectangle(imageLayer.Location.X, imageLayer.Location.Y, pixels.Width, pixels.Height),
							0, 0, pixels.Width, pixels.Height, GraphicsUnit.Pixel, attributes);
					}
				}
			}
			Flat = new ImGearRasterPage(result);
			DIB = Flat.DIB;
		}

		/// <summary>The pixels of a visible image layer's page (a layered one by its last Flatten), else null.</summary>
		static Bitmap VisiblePixels(ImGearLayer layer)
		{
			ImGearImageLayer imageLayer = layer as ImGearImageLayer;
			if (imageLayer == null || !imageLayer.Visible || imageLayer.Image == null) return null;
			if (imageLayer.Image is ImGearRasterPage) return ((ImGearRasterPage)imageLayer.Image).Bitmap;
			ImGearLayeredPage layered = imageLayer.Image as ImGearLayeredPage;
			return layered != null && layered.Flat != null ? layered.Flat.Bitmap : null;
		}
	}
}
