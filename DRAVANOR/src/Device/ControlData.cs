namespace DRAVANOR.Device
{
    /// <summary>
    /// One part of the data a control holds (versions, configuration, logs ...); a control data
    /// keeps at most one feature of each type. (A record implements Clone explicitly:
    /// <c>IFeature IFeature.Clone() => this with { };</c>)
    /// </summary>
    public interface IFeature
    {
        IFeature Clone();
    }

    /// <summary>
    /// The features of one brand's data, read only.
    /// </summary>
    public interface IControlDataReadOnly
    {
        IBrand Brand { get; }

        IEnumerable<IFeature> Data { get; }

        /// <summary>
        /// The feature of type <typeparamref name="T"/>; throws <see cref="KeyNotFoundException"/>
        /// when there is none.
        /// </summary>
        T Get<T>() where T : IFeature;

        bool TryGet<T>([System.Diagnostics.CodeAnalysis.MaybeNullWhen(false)] out T feature) where T : IFeature;
    }

    /// <summary>
    /// The features of one brand's data.
    /// </summary>
    public interface IControlData : IControlDataReadOnly
    {
        /// <summary>
        /// Puts <paramref name="feature"/> in place of the feature of its type (or adds it).
        /// </summary>
        void Replace(IFeature feature);

        /// <summary>
        /// Replaces each feature that <paramref name="data"/> holds; the brands must be equal.
        /// </summary>
        void Replace(IControlDataReadOnly data);
    }

    public class ControlData : IControlData
    {
        private readonly Dictionary<Type, IFeature> _features = new();

        public ControlData(IBrand brand)
        {
            Brand = brand;
        }

        public IBrand Brand { get; }

        public IEnumerable<IFeature> Data => _features.Values.ToArray();

        public T Get<T>() where T : IFeature
        {
            if (TryGet<T>(out var feature))
            { return feature; }

            throw new KeyNotFoundException($"Missing feature {typeof(T).Name}");
        }

        public bool TryGet<T>([System.Diagnostics.CodeAnalysis.MaybeNullWhen(false)] out T feature) where T : IFeature
        {
            if (_features.TryGetValue(typeof(T), out IFeature? value))
            {
                feature = (T)value;
                return true;
            }

            feature = _features.Values.OfType<T>().FirstOrDefault();
            return feature is not null;
        }

        public void Replace(IFeature feature) => _features[feature.GetType()] = feature;

        public void Replace(IControlDataReadOnly data)
        {
            if (!Brand.Equals(data.Brand))
            { throw new ArgumentException($"Data of brand {data.Brand.Name} given to data of brand {Brand.Name}"); }

            foreach (IFeature feature in data.Data)
            { Replace(feature); }
        }
    }

    /// <summary>
    /// Something that holds data of a brand (a device, a file).
    /// </summary>
    public abstract class Control
    {
        public abstract IControlData Data { get; }
        public abstract IString Name { get; }
        public abstract IBrand Brand { get; }

        /// <summary>
        /// A shallow copy; derived controls hide it with a copy of their own.
        /// </summary>
        public Control Clone() => (Control)MemberwiseClone();
    }
}
