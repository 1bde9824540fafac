namespace DRAVANOR.Cryptography;

/// <summary>
/// A way to unlock a device mode; the protocol picks the login by the concrete kind
/// (<see cref="IPasswordAuthProvider"/>, <see cref="IXoRStreamAuthenticator"/>,
/// <see cref="IXoRChallengeAuthenticator"/>, <see cref="OptionalAuthProvider"/>).
/// </summary>
public interface IAuthenticator
{
}

/// <summary>
/// Supplies the password of a password login; null means the login was aborted.
/// </summary>
public interface IPasswordAuthProvider : IAuthenticator
{
    Task<string?> GetPasswordAsync();
}

/// <summary>
/// Supplies the encoder that turns the device's challenge into the response;
/// null means the login was aborted.
/// </summary>
public interface IXoRStreamAuthenticator : IAuthenticator
{
    Task<XoRStreamEncoder?> GetEncoderAsync();
}

/// <summary>
/// Holds a response already computed for the challenge the device issued.
/// </summary>
public interface IXoRChallengeAuthenticator : IAuthenticator
{
    byte[] ChallengeResponse { get; }
}
