/*
 * Abstract base for view models that each wrap one OxyPlot XYAxisSeries, exposing enabled, visible
 * and selected state plus title and colour to the GUI. Visibility and title read and write
 * straight through to the wrapped series. IsEnabled and IsCollapsed live only on the view model.
 * Subclasses set the colour in Invalidated and style selection in Select and DeSelect. Equality is
 * identity of the wrapped series.
 */
using OxyPlot.Series;
using OxyPlot.Wpf;
using DRAVANOR.GUI;
using System;
using System.Windows.Media;

namespace DRAVANOR.Plot.GUI
{
    public abstract class XYAxisSeriesViewModel : ViewModelBase, IEquatable<XYAxisSeriesViewModel>, IEquatable<XYAxisSeries>
    {
        public XYAxisSeries Model { get; }

        bool isEnabled = true;
        private System.Windows.Visibility _IsCollapsed;
        private Color color;

        /// <summary>
        /// Model is assigned before Invalidated because the overrides read colours from it.
        /// Subclass constructor bodies have not yet run at this point.
        /// </summary>
        public XYAxisSeriesViewModel(XYAxisSeries model)
        {
            Model = model;
            Invalidated();
        }
        /// <summary>
        /// Derived from IsVisible: true maps to Visible and false to Collapsed, so a hidden series
        /// takes no layout space.
        /// </summary>
        public System.Windows.Visibility Visibility => IsVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

        /// <remarks>
        /// Enabled means that the user wants to (currently) see this series in the <see cref="PlotControlViewModel"/>
        /// </remarks>
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                SetProperty(ref isEnabled, value);
            }
        }

        /// <remarks>
        /// Visible means that the user can currently see this series in the <see cref="PlotControlViewModel"/>
        /// </remarks>
        public bool IsVisible
        {
            get
            {
                return Model.IsVisible;
            }
            set
            {
                // Stores the flag in the model rather than in a field. It then raises Visibility,
                // which derives from this flag, and invalidates with true so the plot updates its
                // data as well as redrawing.
                SetProperty(val => Model.IsVisible = val,
                            () => Model.IsVisible,
                            value);

                OnPropertyChanged("Visibility");
                Model.PlotModel?.InvalidatePlot(true);
            }
        }

        public System.Windows.Visibility IsCollapsed
        {
            get
            {
                return _IsCollapsed;
            }
            set
            {
                _IsCollapsed = value;                
            }
        }

        /// <remarks>
        /// Active means that this series is IS being rendered in the <see cref="PlotControlViewModel"/>
        /// </remarks>
        public bool IsActive => IsEnabled && IsVisible;
        public string Title => Model.Title;

        /// <summary>
        /// Title has no setter, so this writes the model title and raises the Title change by hand.
        /// </summary>
        public void MSVTSetTitle(string newTitle)
        {
            Model.Title = newTitle;
            OnPropertyChanged("Title");
        }

        public Color Color
        {
            get
            {
                return color;
            }
            protected set
            {
                SetProperty(ref color, value);
            }
        }

        public abstract void Invalidated();

        public override bool Equals(object obj) => Equals(obj as XYAxisSeriesViewModel);
        public bool Equals(XYAxisSeriesViewModel other) => Equals(other?.Model);
        public bool Equals(XYAxisSeries other) => ReferenceEquals(Model, other);

        public override int GetHashCode() => Model.GetHashCode();

        public abstract void Select();
        public abstract void DeSelect();
    }
}
