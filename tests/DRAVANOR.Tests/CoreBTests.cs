using System.Text;
using DRAVANOR.Cryptography;
using DRAVANOR.Filter;
using DRAVANOR.SerialIf;

namespace DRAVANOR.Tests;

public class CoreBTests
{
    [Fact]
    public void FrameCrc_StandardCrc32OverHeaderAndPaddedPayload()
    {
        Assert.Equal(0xCBF43926u, new CRC32(0xEDB88320).CalculateCRC(Encoding.ASCII.GetBytes("123456789")));

        // ModeOpen (0x00/0x21) with password "pw", request ID 5: 8-byte header, payload padded
        // to 4 bytes, then the CRC-32 of those 12 bytes (little-endian).
        byte[] frame = Convert.FromHexString("002101000500020070770000" + "608CACEC");
        Assert.True(MessageHelper.CheckCRC(frame));

        frame[8] ^= 0x01;
        Assert.False(MessageHelper.CheckCRC(frame));
    }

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

    [Fact]
    public void AdaptiveMovingAverage_AveragesWindowAndFollowsJumps()
    {
        var avg = new AdaptiveMovingAverage(4, diff => diff > 10 ? 4 : 1);
        avg.Set(0);
        avg.Add(4);
        Assert.Equal(1, avg.Average);
        avg.Add(4);
        Assert.Equal(2, avg.Average);
        avg.Add(100);
        Assert.Equal(100, avg.Average);
    }
}
