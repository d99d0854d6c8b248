/*
 * Gets a service from a Splat resolver, throwing InvalidOperationException naming the type when it
 * resolves to null.
 */
using Splat;

namespace Velrivel.Desktop.DependencyInjection
{
    public static class ReadonlyDependencyResolverExtensions
    {
        public static TService GetRequiredService<TService>(this IReadonlyDependencyResolver resolver) =>
            resolver.GetService<TService>() ?? throw new InvalidOperationException($"{typeof(TService)} is not registered");
    }
}
