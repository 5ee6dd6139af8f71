/*
 * Adds user-driven steps around loading camera raw images. IsSuitable accepts only camera raw
 * streams outside thumbnail mode. Configure detects the format filter and records the current
 * values of three of its control parameters. PreLoadRun asks for a loading mode and writes
 * matching parameter values to the filter. PostLoadRun shows an adjustment dialog only in Adjust
 * mode. Cleanup puts the recorded parameter values back, so calls must go Configure, PreLoadRun,
 * PostLoadRun, Cleanup.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ImageGear.Formats;
using ImageGear.Core;

namespace ImageGear.Windows.Forms
{
	internal sealed class IGRawImageAdjuster : IIGLoadingAdjuster {
		public IGRawImageAdjuster()	{
		}

		public bool IsSuitable(Stream store, ImGearLoadOptions options){
			try {
				// Do not operate in thumbnail loading mode.
				if(null != options && options.ThumbnailLoading)
					return false;

				// Any exception during detection is treated as "not suitable" rather than failing
				// the load.
				return ImGearFileFormats.IsCameraRawFormat(
					ImGearFileFormats.Detect(store)
				);
			} catch { return false; }
		}
		public void Configure(System.IO.Stream pageStore){
			filter_ = ImGearFileFormats.Detect(pageStore);
			ctrlParams_ = new CtrlParams(filter_);
		}

		// Configures filter controls and skipPostRun_ before
		// loading is performed.
		private void ConfigureLoad(IGRawImageLoadingModes loadingMode){
			// Adjust is the only mode that keeps the post-load dialog.
			skipPostRun_ = IGRawImageLoadingModes.Adjust != loadingMode;

			// Setup controls.
			ctrlParams_["ApplyToneCorrection"] =
			ctrlParams_["ApplyColorSpaceConversion"] =
				(IGRawImageLoadingModes.Regular == loadingMode);

			ctrlParams_["ApplyLowLevelProcessing"] =
				!(IGRawImageLoadingModes.Raw == loadingMode);

			// Nothing reaches the filter until Apply. The indexer above only changes the stored
			// values.
			ctrlParams_.Apply();
		}

		public DialogResult PreLoadRun(IWin32Window owner){
			System.Diagnostics.Debug.Assert(
				null != filter_,
				"DCRAW Loading Adjuster not configured."
			);

			using(IGRawImageLoadingModesBox loadChoice =
				new IGRawImageLoadingModesBox(IGRawImageLoadingModes.Regular))
			{
				// Any way of closing the choice dialog other than OK returns Cancel, and the
				// filter parameters stay unchanged.
				if(DialogResult.OK != loadChoice.ShowDialog(owner))
					return DialogResult.Cancel;

				ConfigureLoad(loadChoice.Choice);
				return DialogResult.OK;
			}
		}

		public DialogResult PostLoadRun(IWin32Window owner, ImGearPage page){ 
			if(skipPostRun_)
				return DialogResult.OK;

			System.Diagnostics.Debug.Assert(
				null != filter_,
				"DCRAW Loading Adjuster not configured."
			);

			// The loaded page must be a raster page. The cast throws for any other page type.
			using(IGRawImageAdjustBox box =
				new IGRawImageAdjustBox((ImGearRasterPage)page))
			{
				return box.ShowDialog(owner);
			}
		}


		/// <summary>
		/// Checking filter_ makes a second call do nothing. The filter gets back the parameter
		/// values saved in Configure.
		/// </summary>
		public void Cleanup(){
			if(null != filter_){
				ctrlParams_.Restore();
				ctrlParams_ = null;
				filter_ = null;
			}
		}



		#region Filter parameters hadling...
		/// <summary>
		/// Holds a fixed set of named filter parameters. Each one has a working Value and the
		/// SavedValue captured at construction, so Apply and Restore can move the filter between
		/// the chosen and the original settings.
		/// </summary>
		private class CtrlParams {
			#region Data types...
			private class Entry {
				public string Name;
				public Object Value, SavedValue;

				public Entry(string name){
					Name = name;
				}
				public void Save(IImGearFormat filter){
					ImGearControlParameter parameter = filter.Parameters.GetByName(Name);
					// The working value starts equal to the saved one. Applying without changes
					// therefore rewrites the original value.
					Value = SavedValue = parameter.Value;
				}
				public void Apply(IImGearFormat filter){
					ImGearControlParameter parameter = filter.Parameters.GetByName(Name);
					parameter.Value = Value;
				}
				public void Restore(IImGearFormat filter){
					ImGearControlParameter parameter = filter.Parameters.GetByName(Name);
					parameter.Value = SavedValue;
				}
			}
			#endregion


			public CtrlParams(IImGearFormat filter)	{
				filter_ = filter;
				foreach(Entry entry in entries_)
					entry.Save(filter_);
			}
			public void Apply(){ 
				foreach(Entry entry in entries_)
					entry.Apply(filter_);
			}
			public void Restore(){
				foreach(Entry entry in entries_)
					entry.Restore(filter_);
			}

			public Object this[string parameter]{
				get {
					return EntryByName(parameter).Value;
				}
				set {
					EntryByName(parameter).Value = value;
				}
			}
			/// <summary>
			/// An unknown name triggers a debug assertion and returns null. The indexer then fails
			/// with a NullReferenceException.
			/// </summary>
			private Entry EntryByName(string name){
				foreach(Entry entry in entries_)
					if(name == entry.Name)
						return entry;

				System.Diagnostics.Debug.Assert(false, String.Format(
					"Unknown ctrl parameter requested: {0}.", name
				));
				return null;
			}

			private IImGearFormat filter_ = null;
			/// <summary>
			/// These three names are the only parameters that can be read, changed or restored.
			/// </summary>
			private Entry[] entries_ = new Entry[]{
				new Entry("ApplyLowLevelProcessing"),
				new Entry("ApplyColorSpaceConversion"),
				new Entry("ApplyToneCorrection")
			};
		}
		private IGRawImageAdjuster.CtrlParams ctrlParams_;
		#endregion


		private IImGearFormat filter_;
		private bool skipPostRun_;
	}
}
