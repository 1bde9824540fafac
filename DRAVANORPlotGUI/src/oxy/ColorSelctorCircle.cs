using OxyPlot;
using System.Collections;
using System.Collections.Generic;

namespace DRAVANOR.Plot.GUI.oxy
{
  /// <summary>
  /// Enumeration of a color array such that the colors are repeated automatically.
  /// </summary>
  public class ColorSelctorCircle : IEnumerable<OxyColor>
  {
    /// <summary>
    /// The colors to enumerate.
    /// </summary>
    private readonly OxyColor[] Colors;

    /// <summary>
    /// Creates an enumeration instance of a color array such that the colors are repeated automatically.
    /// </summary>
    /// <param name="colors">The colors to enumerate.</param>
    public ColorSelctorCircle(OxyColor[] colors)
    {
      Colors = colors;
    }

    /// <summary>
    /// Enumerator type for the enumeration of a color array such that the colors are repeated automatically.
    /// </summary>
    public class Enumerator : IEnumerator<OxyColor>
    {
      /// <summary>
      /// The index of the current element to enumerate.
      /// </summary>
      private int? idx = null;
      /// <summary>
      /// The colors to enumerate.
      /// </summary>
      private ColorSelctorCircle Colors;

      /// <summary>
      /// Creates an enumeration instance of a color array such that the colors are repeated automatically.
      /// </summary>
      /// <param name="colors">The colors to enumerate.</param>
      public Enumerator(ColorSelctorCircle colors)
      {
        Colors = colors;
      }

      /// <summary>
      /// The current color.
      /// </summary>
      public OxyColor Current
      {
        get
        {
          System.ObjectDisposedException.ThrowIf(Colors==null,GetType().Name);
          // Reading Current before the first MoveNext, or after Reset, throws, as the enumerator
          // contract requires.
          if(idx==null)
            throw new System.InvalidOperationException();
          // An empty color array makes this index out of range, because MoveNext still reports
          // success.
          return Colors.Colors[(int)idx];
        }
      }

      /// <inheritdoc/>
      object IEnumerator.Current
      {
        get => Current;
      }

      /// <inheritdoc/>
      public void Dispose()
      {
        idx=0;
        // Clearing the owner reference is the disposed marker checked by Current and MoveNext.
        Colors=null;
      }
      /// <inheritdoc/>
      public bool MoveNext()
      {
        System.ObjectDisposedException.ThrowIf(Colors==null,GetType().Name);
        // A null index means before the first element, so the first MoveNext lands on index zero.
        if(idx==null)
          idx=0;
        else
          idx++;
        // Wrapping to zero makes the sequence endless, so MoveNext always returns true; callers
        // must stop with Take or a break, never by exhausting the enumerator.
        if(idx>=Colors.Colors.Length)
        {
          idx=0;
        }
        return true;
      }
      /// <inheritdoc/>
      public void Reset()
      {
        idx=null;
      }
    }
    /// <inheritdoc/>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
    /// <inheritdoc/>
    public IEnumerator<OxyColor> GetEnumerator()
    {
      // Each call yields an independent enumerator that starts before the first color, so separate
      // loops do not share position.
      return new Enumerator(this);
    }
  }
}
