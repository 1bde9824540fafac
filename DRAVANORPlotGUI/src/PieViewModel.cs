using OxyPlot;
using OxyPlot.Series;
using DRAVANOR.GUI;
using System.Diagnostics.CodeAnalysis;

namespace DRAVANOR.Plot.GUI
{
    /// <summary>
    /// Provides a class to create a pie from a base model of type <see cref="Pie"/>.
    /// </summary>
    public class Pie
    {
        /// <summary>
        /// The titel of the plot. 
        /// </summary>
        private readonly IString _Title; 
  

        /// <summary>
        /// General or specific information about the plot.
        /// </summary>
        public PlotModel PlotModel { get; } 

        /// <summary>
        /// Specifies the operations for a <see cref="PlotModel"/>'s <see cref="Series"/> as well as pie slices and the appearance of the plot.
        /// </summary>
        public PlotController Controller { get; }

        /// <summary>
        /// Anotation of the plot.
        /// </summary>
        public string Title
        {
            get
            {
                return _Title.Value;
            }
        }

        /// <summary>
        /// A pie series. 
        /// </summary>
        private PieSeries Series;

        /// <summary>
        /// Check if the <see cref="Pie"/> has set its properties.
        /// </summary>
        [MemberNotNullWhen(true, "Series")]
        public bool IsValid => Series != null;


        /// <summary>
        /// Creates a new instance of class <see cref="Pie"/>.
        /// </summary>
        /// <param name="title">Specifies the titel of the plot.</param>
        public Pie(IString title)
        {
            _Title = title;
            PlotModel = new PlotModel();
            Controller = new PlotController();
            // All default mouse and key bindings are removed, so the pie cannot be panned or
            // zoomed.
            Controller.UnbindAll();
        }

        /// <summary>
        /// Setups the initialization for a pie as well as for its series. <br/>
        /// It is recommended to be executed once before frequent usage of <see cref="SetData"/>.
        /// </summary>
        public void Setup()
        {
            // Each Setup call adds another series to the plot model, so calling it repeatedly
            // stacks series.
            Series = new PieSeries()
            {
                StrokeThickness = 2.0,
                OutsideLabelFormat = "{1}({2:0.##} %)",
                InsideLabelFormat = "",
                TrackerFormatString = "{1}({3:P2})",
                AngleSpan = 360,
                StartAngle = 0,
            };

            PlotModel.Series.Add(Series);
        }

        /// <summary>
        /// Provides an alternative method to custom the <see cref="PieSeries"/>. <br/>
        /// It is recommended to be executed once before frequent usage of <see cref="SetData"/>.
        /// </summary>
        /// <param name="NewSeries">Used as it is for the <see cref="Series"/> property.</param>
        public void Setup(PieSeries NewSeries)
        {
            // Passing null leaves IsValid false, so SetData and Clear do nothing.
            Series = NewSeries;

            PlotModel.Series.Add(Series);
        }

        /// <summary>
        /// Adds a range of pie slices in the <see cref="Series"/>. <br/>
        /// To clear the existing data use the method <see cref="Clear"/>. 
        /// </summary>
        /// <param name="slices"></param>
        public void SetData(PieSlice[] slices)
        {
            // Before Setup, slices are silently dropped.
            if (!IsValid)
                return;

            // SetData replaces the slices rather than appending, despite its summary.
            Clear();

            foreach (PieSlice slice in slices)
            {
                Series.Slices.Add(slice);
            }
        }

        /// <summary>
        /// Clears all pie slices of the <see cref="Series"/>.
        /// </summary>
        public void Clear()
        {
            if (!IsValid)
                return;

            Series.Slices.Clear();
        }
    }

    /// <summary>
    /// Provides a class for a viewmodel to create a pie chart from a base viewmodel of type <see cref="Pie"/>. <br/>
    /// <see cref="PieViewModel"/> provides all properties of the base model.
    /// </summary>
    public class PieViewModel : ViewModelBase<Pie>
    {
        /// <summary>
        /// Anotation of the plot.
        /// </summary>
        public string Title
        {
            get => Model.Title;
        }

        /// <summary>
        /// General or specific information about the plot.
        /// </summary>
        public PlotModel PlotModel
        {
            get => Model.PlotModel;
        }

        /// <summary>
        /// Specifies the operations for a <see cref="PlotModel"/>'s <see cref="Series"/> as well as pie slices and the appearance of the plot.
        /// </summary>
        public PlotController Controller => Model.Controller;


        /// <summary>
        /// Creates a new instance of class <see cref="PieViewModel"/>.
        /// </summary>
        /// <param name="model">A plot model used to create a viewmodel.</param>
        public PieViewModel(Pie model) : base(model) { }


        /// <summary>
        /// Adds a range of pie slices in the pie series. <br/>
        /// To clear the existing data use the method <see cref="Clear"/>. 
        /// </summary>
        public void SetData(PieSlice[] slices)
        {
            Model.SetData(slices);

            // Margins are reset on every call, so any margin set elsewhere is overwritten.
            PlotModel.PlotMargins = new OxyThickness(15);
            PlotModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Clears all pie slices of the pie series.
        /// </summary>
        public void Clear()
        {
            Model.Clear();
            PlotModel.InvalidatePlot(true);
        }
    }
}
