// Stand-in for the ImageGear imaging SDK: layered pages and their layers.
using System;
using System.Collections.Generic;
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

	/// <summary>A page made of layers, the first at the bottom.</summary>
	public class ImGearLayeredPage : ImGearPage
	{
		internal ImGearLayeredPage()
		{
			Layers = new ImGearLayerCollection();
		}

		public ImGearLayerCollection Layers { get; private set; }

		/// <summary>Merges the visible image layers (location, opacity) into one image.</summary>
		public void Flatten()
		{
			throw new NotImplementedException();
		}
	}
}
