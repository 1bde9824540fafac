/*
 * Finds the first available FTDI device through the shared D2XX instance and returns its wrapper.
 */
using System.Diagnostics.CodeAnalysis;
using DRAVANOR.SerialIf.FTDI.D2XX;

namespace DRAVANOR.SerialIf.FTDI
{
  public static class SerialIf_HAL_Loader
  {
    public static bool TryGetFirst([NotNullWhen(true)] out SerialIf_HAL? hal)
    {
      return D2XX.FTDI.Instance.GetFirstHAL(out hal);
    }
  }
}
