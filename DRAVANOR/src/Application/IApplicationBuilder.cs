using Microsoft.Extensions.DependencyInjection;

namespace DRAVANOR;

/// <summary>
/// Collects the services of an application before its service provider is built.
/// </summary>
public interface IApplicationBuilder
{
    IServiceCollection Services { get; }
}

/// <summary>
/// The builder the program start creates: register services in <see cref="Services"/>, then
/// <see cref="Build"/> the provider.
/// </summary>
public class ApplicationBuilder : IApplicationBuilder
{
    public IServiceCollection Services { get; } = new ServiceCollection();

    public IServiceProvider Build() => Services.BuildServiceProvider();
}
