/*
 * Wraps one cursor for data binding. The constructor makes the view model the cursor's move
 * handler, so each move raises a change notification for Location. Dispose and settings updates
 * are passed on to the cursor.
 */
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using DRAVANOR.GUI;
using System;

namespace DRAVANOR.Plot.GUI
{
    public abstract class CursorBaseViewModel : ViewModelBase, IDisposable, ICursorMoveHandler
    {
        public ICursor Cursor { get; }

        public CursorBaseViewModel(ICursor cursor)
        {
            Cursor = cursor;
            // Replaces any handler already on the cursor, so only the last view model built for a
            // cursor hears its moves.
            Cursor.Handler = this;
        }

        public string Title => Cursor.Header ?? "";

        public void Dispose()
        {
            Cursor.Dispose();
        }

        public string Location => Cursor.GetLocationText();

        public string UnitValue => Cursor.UnitValue;

        public string UnitLocation => Cursor.UnitLocation;

        public virtual void Moved() => OnPropertyChanged(nameof(Location));

        public void SettingsUpdated() => Cursor.SettingsUpdated();
    }
}
