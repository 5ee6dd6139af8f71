/*
 * Loads one page from a stream, optionally wrapped by a loading adjuster. The constructor picks
 * the first registered adjuster that accepts the stream and options, then configures it. Run
 * either loads directly, or shows the adjuster's pre-load step, loads, and then shows its
 * post-load step. Disposal hands the adjuster back through Cleanup, so a loader should be disposed
 * after Run.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms
{
	// Encapsulates IImGearFileFormats, running pre and post load chains.
	internal sealed class IGPageLoader : IDisposable
	{
		// Staticly create default adjusters chain.
		static private ArrayList adjusters_ = new ArrayList();
		/// <summary>
		/// Only one adjuster instance is registered, and the static list holds it for every loader.
		/// Loaders that use it at the same time therefore share its configured state.
		/// </summary>
		static IGPageLoader(){
			adjusters_.Add(new IGRawImageAdjuster());
		}

		public IGPageLoader(Stream pageStore, int pageNumber, ImGearLoadOptions options){
			pageStore_ = pageStore;
			pageNumber_= pageNumber;
			loadingOptions_ = options;

			// Configure runs here, before Run, because the adjuster's pre-load step expects its
			// filter to be set.
			if(null != (adjuster_ = FindAdjuster(pageStore, options)))
				adjuster_.Configure(pageStore);
		}
		~IGPageLoader(){
			Dispose(false);
		}

		public ImGearPage Run(IWin32Window owner){
			if(null == adjuster_)
				return ImGearFileFormats.LoadPage(
					pageStore_, pageNumber_, loadingOptions_
				);

			// A cancelled pre-load step skips loading entirely.
			if(DialogResult.OK != adjuster_.PreLoadRun(owner))
				return null;

			ImGearPage page = ImGearFileFormats.LoadPage(
				pageStore_, pageNumber_, loadingOptions_
			);

			// If the post-load step is not confirmed, the page that was already loaded is
			// discarded and the caller gets null.
			if(DialogResult.OK != adjuster_.PostLoadRun(owner, page))
				return null;

			return page;
		}

		#region IDisposable implementation...
		void IDisposable.Dispose(){ Dispose(true); }
		/// <summary>
		/// Nulling adjuster_ makes repeated calls harmless. Cleanup runs at most once per
		/// configured adjuster, whether it is reached through Dispose or the finalizer.
		/// </summary>
		private void Dispose(bool supressFinalize){
			if(null == adjuster_)
				return;

			adjuster_.Cleanup();
			adjuster_ = null;

			if(supressFinalize)
				GC.SuppressFinalize(this);
		}
		#endregion


		/// <summary>
		/// Adjusters are tried in registration order, and the first suitable one wins. With no
		/// match, loading goes straight to the file formats.
		/// </summary>
		private static IIGLoadingAdjuster FindAdjuster(Stream pageStore, ImGearLoadOptions options){
			foreach(IIGLoadingAdjuster adj in adjusters_)
				if(adj.IsSuitable(pageStore, options))
					return adj;
			return null;
		}


		private Stream pageStore_;
		private int pageNumber_;
		private ImGearLoadOptions loadingOptions_;
		private IIGLoadingAdjuster adjuster_;
	}
}
