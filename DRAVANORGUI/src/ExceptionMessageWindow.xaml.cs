/*
 * Shows an exception in a modal window. The type name and message go into ExOutStack. The stack
 * trace goes into ExOutStackExpanded, and for an AggregateException so do each flattened inner
 * exception's type, message and stack trace. ExceptionMessageBox.Show builds the window, blocks in
 * ShowDialog until it is closed, and then disposes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRAVANOR.GUI
{
    internal partial class ExceptionMessageWindow : Window, IDisposable
    {
        #region Private Fields
        private readonly Exception _Exception;
        #endregion
        #region Public Properties
        public Exception Exception => _Exception;
        #endregion
        #region Constructor
        public ExceptionMessageWindow(Exception e)
        {
            _Exception = e;
            // The DataContext is set to the window itself before InitializeComponent, so bindings
            // in the markup resolve against this window.
            this.DataContext = this;
            InitializeComponent();
            // The null-conditional calls mean a null exception gives the title "Exception: " and
            // empty text blocks instead of throwing.
            this.Title = "Exception: " + e?.GetType().Name;
            this.ExOutStack.Children.Add(new TextBlock() { Text = e?.GetType().Name });
            this.ExOutStack.Children.Add(new TextBlock() { Text = e?.Message });
            this.ExOutStackExpanded.Children.Add(new TextBlock() { Text = e?.StackTrace });
            if (e is AggregateException ae)
            {
                // Flatten replaces nested AggregateExceptions with their own inner exceptions, so
                // each listed entry is a leaf rather than another wrapper.
                ae = ae.Flatten();
                foreach (Exception ie in ae.InnerExceptions)
                {
                    this.ExOutStackExpanded.Children.Add(new TextBlock() { Text = ie.GetType().Name });
                    this.ExOutStackExpanded.Children.Add(new TextBlock() { Text = ie.Message });
                    this.ExOutStackExpanded.Children.Add(new TextBlock() { Text = ie.StackTrace });
                }
            }
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            // Only an active window is closed. After ShowDialog returns, the window is normally
            // already closed and inactive, so Dispose then does nothing.
            if (this.IsActive)
                this.Close();
        }
        #endregion

        #region Control Methods
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
    }

    /// <summary>
    /// Provides static factory methods for displaying ExceptionMessageWindow.
    /// </summary>
    public static class ExceptionMessageBox
    {
        public static void Show(Exception e)
        {
            using (ExceptionMessageWindow window = new ExceptionMessageWindow(e))
                window.ShowDialog();
        }
    }
}
