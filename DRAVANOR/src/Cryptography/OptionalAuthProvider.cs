namespace DRAVANOR.Cryptography;

/// <summary>
/// Several logins tried in turn: first <see cref="Default"/> (or no password when null), then
/// each of <see cref="Options"/> while the device refuses or a login is aborted.
/// </summary>
public class OptionalAuthProvider : IAuthenticator
{
    public IAuthenticator? Default { get; }
    public IEnumerable<IAuthenticator> Options { get; }

    public OptionalAuthProvider(IAuthenticator? @default, IEnumerable<IAuthenticator> options)
    {
        Default = @default;
        Options = options;
    }
}
