using DRAVANOR.GUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// A view model for the selection of the renderer.
    /// </summary>
    public class RendererSelectViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// The supported renderers.
        /// </summary>
        private static readonly string[] _Renderer = new string[] { RendererHelper.ToString(Renderer.Skia), RendererHelper.ToString(Renderer.Canvas) };

        /// <summary>
        /// Base view model for <see cref="PlotView"/>.
        /// Information about the graph will be stored here.
        /// </summary>
        public IPlotViewModel Model { get; private set; }

        /// <summary>
        /// The current renderer.
        /// </summary>
        public Renderer Renderer
        {
            // Model is null only after Dispose, so reads after disposal fail with
            // ObjectDisposedException.
            get => (Model ?? throw new ObjectDisposedException(nameof(RendererSelectViewModel))).Renderer;
            set
            {
                if (Model == null)
                {
                    throw new ObjectDisposedException(nameof(RendererSelectViewModel));
                }
                Model.Renderer = value;
            }
        }

        /// <summary>
        /// The renderer that is currently selected as string.
        /// </summary>
        public string SelectedRenderer
        {
            // String form used for binding; it must match one of the entries in Renderers for a
            // selector to show it as chosen.
            get => RendererHelper.ToString(this.Renderer);
            // The string is turned back into a Renderer through RendererHelper, so only texts it
            // can convert should be assigned.
            set => this.Renderer = RendererHelper.ToRenderer(value);
        }

        /// <summary>
        /// The supported renderers as string.
        /// </summary>
        public IEnumerable<string> Renderers => _Renderer;

        /// <summary>
        /// Initializes the <see cref="RendererSelectViewModel"/> class.
        /// </summary>
        /// <param name="model">The model of the graph.</param>
        public RendererSelectViewModel(IPlotViewModel model)
        {
            this.Model = model;
            Model.PropertyChanged += Model_PropertyChanged;
        }

        /// <summary>
        /// Updates renderers if property changed was called in the <see cref="Model"/>.
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The model's property is expected to carry the same name as the Renderer enum type,
            // which is what nameof yields here.
            if (e.PropertyName == nameof(DRAVANOR.Plot.GUI.Renderer))
            {
                // Both the enum and its string form depend on Model.Renderer, so both are
                // announced.
                OnPropertiesChanged(nameof(Renderer));
                OnPropertiesChanged(nameof(SelectedRenderer));
            }
        }

        /// <summary>
        /// Detaches from the model so the model no longer holds this view model through its event;
        /// later access to Renderer throws.
        /// </summary>
        public void Dispose()
        {
            if (Model != null)
            {
                Model.PropertyChanged -= Model_PropertyChanged;
                Model = null;
            }
        }
    }
}
