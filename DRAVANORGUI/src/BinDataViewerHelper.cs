using System.Linq;
using System.Windows;

namespace DRAVANOR.GUI
{
    /// <summary>
    /// A static helper class to provide attached properties to the
    /// <see cref="BinDataViewer"/> control.
    /// </summary>
    public static class BinDataViewerHelper
    {
        /// <summary>
        /// Sets the <c>AddData</c> attached property.
        /// </summary>
        /// <param name="target">
        /// The object to set the attached property on.
        /// </param>
        /// <param name="value">
        /// The value to set the attached property to.
        /// </param>
        public static void SetAddData(DependencyObject target, byte[] value)
        {
            target.SetValue(AddDataProperty, value);
        }

        /// <summary>
        /// Retrieves the <c>AddData</c> attached property.
        /// </summary>
        /// <param name="target">
        /// The object to retrieve the attached property from.
        /// </param>
        /// <returns>
        /// The <c>AddData</c> property of <paramref name="target"/>.
        /// </returns>
        public static byte[] GetAddData(DependencyObject target)
        {
            return (byte[])target.GetValue(AddDataProperty);
        }

        /// <summary>
        /// Called when the <c>AddData</c> attached property changed and
        /// updates the target of the call appropriately.
        /// If the target of this call is a <see cref="BinDataViewer"/>, we
        /// wrap the data of the a <see cref="BinDataViewModel"/> around the
        /// data and assign it to the <c>BinData</c> dependency property.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private static void OnAddDataChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (target is BinDataViewer binDataViewer)
            {
                // The old view model is detached first, so a binding never sees the previous data
                // while the new model is built.
                if (e.OldValue != null)
                {
                    binDataViewer.BinData = null;
                }

                // A null or non-array new value leaves BinData null, which clears the viewer.
                if (e.NewValue is byte[] data)
                {
                    // Each assignment wraps the array in a new view model, so paging always
                    // restarts at the first page.
                    binDataViewer.BinData = new BinDataViewModel(data);
                } 
            } 
            else if (target is HexDataViewer stringDataViewer)
            {
                if (e.OldValue != null)
                {
                    stringDataViewer.BinData = null;
                }
                
                if (e.NewValue is byte[] data)
                {
                    stringDataViewer.BinData = new BinDataViewModel(data);
                } 
            }
        }
        /// <summary>
        /// The attached property that is used to assign the data to the view model of the
        /// the <see cref="BinDataViewer"/>.
        /// </summary>
        public static readonly DependencyProperty AddDataProperty = DependencyProperty.RegisterAttached(
            "AddData", typeof(byte[]), typeof(BinDataViewerHelper),
            new FrameworkPropertyMetadata(null, OnAddDataChanged));
    }
}
