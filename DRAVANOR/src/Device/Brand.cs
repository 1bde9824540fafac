namespace DRAVANOR.Device
{
    /// <summary>
    /// The maker or product line whose data and files a control holds; brands are equal by name.
    /// </summary>
    public interface IBrand : IEquatable<IBrand>
    {
        string Name { get; }
    }

    public sealed class Brand : IBrand
    {
        public Brand(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool Equals(IBrand? other) => other is not null && Name == other.Name;
        public override bool Equals(object? obj) => obj is IBrand other && Equals(other);
        public override int GetHashCode() => Name.GetHashCode();
        public override string ToString() => Name;
    }
}
