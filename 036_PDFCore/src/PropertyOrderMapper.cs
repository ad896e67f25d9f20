/*
 * Reorders the base mapper's columns to follow the type's properties, with inherited properties
 * ahead of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

class PropertyOrderMapper : MapperBase
{
    protected override IList<ColumnDescriptor> CreateOrderedList(Type type, BindingOptions options)
    {
        var poq = type.GetProperties();
        // Array.Sort is unstable, so the order within each group is not kept.
        Array.Sort(poq, (a, b) =>
        {
            var cat = a.DeclaringType != a.ReflectedType;
            var dog = b.DeclaringType == b.ReflectedType;
            if (cat && dog)
                return -1;
            if (a.DeclaringType == a.ReflectedType && b.DeclaringType != b.ReflectedType)
                return 1;
            return 0;
        });
        // Columns are matched to properties by case-insensitive name against bghx. A column with
        // no match gets index -1 and sorts first.
        return base.CreateOrderedList(type, options).OrderBy(scs => Array.FindIndex(poq, mri => string.Compare(mri.Name, scs.bghx, StringComparison.OrdinalIgnoreCase) == 0)).ToList();
    }
}
