/*
 * Copies public instance properties from the source into a new target when the target has a
 * writable property with the same name and exactly the same type. Other target properties keep
 * their defaults. Values are assigned as they are, so reference-typed properties end up shared,
 * and a null source gives null.
 */
using System.Reflection;
using LantaVia.ApiService.NetworkModels;

namespace LantaVia.Storage.RealmDB;
public static class RealmMapper
{
    public static TTarget? MapToRealmObject<TSource, TTarget>(TSource source)
        where TSource : class
        where TTarget : class, new()
    {
        if (source == null) return null;

        var target = new TTarget();
        var sourceProps = typeof(TSource).GetProperties(BindingFlags.Public | BindingFlags.Instance);
        var targetProps = typeof(TTarget).GetProperties(BindingFlags.Public | BindingFlags.Instance);

        foreach (var sourceProp in sourceProps)
        {
            // An int Age on the source and a long Age on the target don't match, so that value is
            // skipped.
            var matchingTargetProp = targetProps
                .FirstOrDefault(p => p.Name == sourceProp.Name && p.PropertyType == sourceProp.PropertyType);

            if (matchingTargetProp != null && matchingTargetProp.CanWrite)
            {
                matchingTargetProp.SetValue(target, sourceProp.GetValue(source));
            }
        }



        return target;
    }
}
