namespace DRAVANOR.Cryptography;

/// <summary>
/// Password login with a password already known.
/// </summary>
public class PasswordAuth : IPasswordAuthProvider
{
    public string Password { get; }

    public PasswordAuth(string password)
    {
        Password = password;
    }

    public Task<string?> GetPasswordAsync() => Task.FromResult<string?>(Password);
}
