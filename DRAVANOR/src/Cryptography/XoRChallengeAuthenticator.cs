namespace DRAVANOR.Cryptography;

/// <summary>
/// Challenge/response login with the response entered by the user
/// (the challenge XOR the device key).
/// </summary>
public class XoRChallengeAuthenticator : IXoRChallengeAuthenticator
{
    public byte[] ChallengeResponse { get; }

    public XoRChallengeAuthenticator(byte[] response)
    {
        ChallengeResponse = response;
    }
}
