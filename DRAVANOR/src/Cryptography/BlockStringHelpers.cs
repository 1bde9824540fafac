using System.Text;

namespace DRAVANOR.Cryptography;

/// <summary>
/// A 16-byte challenge or response as text: 32 hex digits in four groups of eight joined by '-',
/// e.g. "0011AABB-...". When reading, '-' and white space are ignored and case does not matter.
/// </summary>
public static class BlockStringHelpers
{
    public const int BlockSize = 16;
    private const int GroupSize = 4;

    /// <summary>
    /// The block as text in groups.
    /// </summary>
    public static string ToBlockString(this byte[] block)
    {
        StringBuilder sb = new();
        for (int i = 0; i < block.Length; i++)
        {
            if (i > 0 && i % GroupSize == 0)
            {
                sb.Append('-');
            }
            sb.Append(block[i].ToString("X2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Success when the text is a block of 16 bytes, else the reason as the error.
    /// </summary>
    public static Result<string> ValidateBlock(this string text)
    {
        string digits = Digits(text);
        if (!digits.All(Uri.IsHexDigit))
        {
            return "Only hex digits (0-9, A-F) are allowed";
        }
        if (digits.Length != BlockSize * 2)
        {
            return $"{BlockSize * 2} hex digits required ({digits.Length} entered)";
        }
        return Result<string>.Ok;
    }

    /// <summary>
    /// The bytes of a text that passed <see cref="ValidateBlock"/>.
    /// </summary>
    public static byte[] ToBlock(this string text) => Convert.FromHexString(Digits(text));

    private static string Digits(string text) => new(text.Where(c => c != '-' && !char.IsWhiteSpace(c)).ToArray());
}
