using System.Text;

namespace DRAVANOR.Plot.GUI.oxy
{
    /// <summary>
    /// Cursor value annotation specific to the <see cref="MeasureCursor"/>
    /// Adds the associated annotations values in the Reference-plot order
    /// </summary>
    public class MeasureCursorValueAnnotation : CursorValueAnnotation
    {
        /// <summary>
        /// The source measure Cursor
        /// </summary>
        protected MeasureCursor MeasCursor => (MeasureCursor)Cursor;

        /// <summary>
        /// Creates an instance based on the cursor <paramref name="cursor"/>
        /// </summary>
        /// <param name="cursor">The cursor to base on</param>
        public MeasureCursorValueAnnotation(MeasureCursor cursor) : base(cursor)
        {
        }

        protected override string GetValText()
        {
            if (Cursor == null || Cursor.Annotation == null)
            {
                return "";
            }

            var sb = new StringBuilder();
            for (int i = 0; i < MeasCursor.NumMeasurements; i++)
            {
                if (!MeasCursor.Series[i].IsVisible)
                {
                    continue;
                }

                // F3 gives three decimals, such as "Temp:  21.500 °C".
                sb.AppendFormat("{0}:  {1:F3} {2}", MeasCursor.Series[i].Title, MeasCursor.DataPoints[i].Y,
                    MeasCursor.Series[i].YAxis.Unit);
                sb.AppendFormat(", ");

                sb.AppendLine();
            }

            // Trims the trailing ", " and the last line break; hidden series add nothing, so empty
            // text stays empty.
            int trailing = 2 + System.Environment.NewLine.Length;
            if (sb.Length >= trailing)
            {
                sb.Length -= trailing;
            }

            return sb.ToString();
        }
    }
}
