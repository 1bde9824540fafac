using DRAVANOR.Filter;

namespace DRAVANOR.Tests;

public class CoreBTests
{
    [Fact]
    public void ButterworthLowPass_KeepsLevelRemovesFastPart()
    {
        // 100 Hz samples: level 5 plus an alternating +-1 (50 Hz); cut-off 1 Hz.
        double[] data = Enumerable.Range(0, 400).Select(i => 5.0 + (i % 2 == 0 ? 1 : -1)).ToArray();
        double[] filtered = Butterworth.ButterworthLowPass(data, 0.01, 1);
        Assert.All(filtered[50..350], v => Assert.InRange(v, 4.95, 5.05));

        var filter = FilterButterworth.LowPass(1, 100);
        double last = 0;
        for (int i = 0; i < 400; i++)
        {
            last = Butterworth.CalcFiltered(filter, 5.0 + (i % 2 == 0 ? 1 : -1));
        }
        Assert.InRange(last, 4.95, 5.05);
    }
}
