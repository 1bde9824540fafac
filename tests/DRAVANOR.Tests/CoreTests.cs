/*
 * Tests the version-header compatibility check that the record and log readers use, and the
 * Butterworth low-pass filter used by the plots, in its block form and in its one-sample-at-a-time
 * form.
 */
using DRAVANOR.Filter;

namespace DRAVANOR.Tests;

/// <summary>000: the header check the record and log readers rest on, and the low-pass filter of the plots.</summary>
public class CoreTests
{
    [Fact]
    public void Header_CompatibilityMasks()
    {
        // Every read header built below has revision 7. Under compat_minor the test expects 1.2 to
        // pass against the record's 1.1, and 1.0 or 2.1 to fail.
        var record = new Header(MagicNumber.FromString("RECO"), new Version(1, 1, 0));
        Header Read(byte major, byte minor) => new(MagicNumber.FromString("RECO"), new Version(major, minor, 7));

        Assert.True(record.CheckCompability(Read(1, 2), Version.CompatibleValueMask.compat_minor));
        Assert.False(record.CheckCompability(Read(1, 0), Version.CompatibleValueMask.compat_minor));
        Assert.False(record.CheckCompability(Read(2, 1), Version.CompatibleValueMask.compat_minor));
        // With Major | Revision, 1.1.7 is expected to pass and 1.2.7 to fail against 1.1.0.
        Assert.True(record.CheckCompability(Read(1, 1), Version.CompatibleValueMask.Major | Version.CompatibleValueMask.Revision));
        Assert.False(record.CheckCompability(Read(1, 2), Version.CompatibleValueMask.Major | Version.CompatibleValueMask.Revision));
        // A header whose magic number differs fails even when only the major version is compared.
        Assert.False(record.CheckCompability(new Header(MagicNumber.FromString("STAT"), new Version(1, 1, 0)), Version.CompatibleValueMask.Major));
    }

    [Fact]
    public void ButterworthLowPass_KeepsLevelRemovesFastPart()
    {
        // 100 Hz samples: level 5 plus an alternating +-1 (50 Hz); cut-off 1 Hz.
        double[] data = Enumerable.Range(0, 400).Select(i => 5.0 + (i % 2 == 0 ? 1 : -1)).ToArray();
        double[] filtered = Butterworth.ButterworthLowPass(data, 0.01, 1);
        // The check skips the first and last 50 samples (half a second each at 100 Hz), so
        // settling at the ends of the block is not judged.
        Assert.All(filtered[50..350], v => Assert.InRange(v, 4.95, 5.05));

        // The stepwise form keeps its state in the filter object and takes one sample per call, so
        // only the output after all 400 samples (4 s) is checked.
        var filter = FilterButterworth.LowPass(1, 100);
        double last = 0;
        for (int i = 0; i < 400; i++)
        {
            last = Butterworth.CalcFiltered(filter, 5.0 + (i % 2 == 0 ? 1 : -1));
        }
        Assert.InRange(last, 4.95, 5.05);
    }
}
