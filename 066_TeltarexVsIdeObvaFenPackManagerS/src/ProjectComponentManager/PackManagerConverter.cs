/*
 * Converts component queries from the ObvaFen service layer into the wrapper's ComponentQuery
 * type. Each source condition is bound to a new query in its original order. Its condition type is
 * mapped to the matching QueryAttribute, and its value is passed on unchanged. Condition types
 * with no mapping throw, so a query converts completely or not at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeltarexPackManagerWrapper;
using ObvaFen.Services.Pack;

namespace Teltarex.VsIde.ObvaFen.PackManagerService.ProjectComponentManager
{
    static class PackManagerConverter
    {
        public static List<TeltarexPackManagerWrapper.ComponentQuery> ConvertComponentQueries(IEnumerable<global::ObvaFen.Services.Pack.ComponentQuery> queries)
        {
            // ToList converts every query at once. An exception on any element aborts the whole
            // list, and a null element throws NullReferenceException when its Conditions are read.
            return queries.Select(ConvertComponentQuery).ToList();
        }
        public static TeltarexPackManagerWrapper.ComponentQuery ConvertComponentQuery(global::ObvaFen.Services.Pack.ComponentQuery componentQuery)
        {
            var packManagerCompQuery = new TeltarexPackManagerWrapper.ComponentQuery();
            // Two conditions of the same type produce two Bind calls, and what results depends on
            // Bind.
            foreach (var compQuery in componentQuery.Conditions)
            {
                packManagerCompQuery.Bind(ConvertQueryAttr(compQuery.ConditionType), compQuery.Value);
            }
            return packManagerCompQuery;
        }

        private static QueryAttribute ConvertQueryAttr(QueryConditionType conditionType)
        {
            // Each listed condition type maps to the QueryAttribute member of the same name.
            // Adding a condition type needs a case here to avoid the exception below.
            switch (conditionType)
            {
                case QueryConditionType.ComponentClassAttr:
                    return QueryAttribute.ComponentClassAttr;
                case QueryConditionType.ComponentGroupAttr:
                    return QueryAttribute.ComponentGroupAttr;
                case QueryConditionType.ComponentSubGroupAttr:
                    return QueryAttribute.ComponentSubGroupAttr;
                case QueryConditionType.ComponentNameAttr:
                    return QueryAttribute.ComponentNameAttr;
                case QueryConditionType.ComponentLocalAttr:
                    return QueryAttribute.ComponentLocalAttr;
                case QueryConditionType.ComponentVersionAttr:
                    return QueryAttribute.ComponentVersionAttr;
                case QueryConditionType.PackNameAttr:
                    return QueryAttribute.PackNameAttr;
                case QueryConditionType.PackVersionAttr:
                    return QueryAttribute.PackVersionAttr;
                case QueryConditionType.FamilyAttr:
                    return QueryAttribute.FamilyAttr;
                case QueryConditionType.SubFamilyAttr:
                    return QueryAttribute.SubFamilyAttr;
                case QueryConditionType.DeviceAttr:
                    return QueryAttribute.DeviceAttr;
                case QueryConditionType.VendorAttr:
                    return QueryAttribute.VendorAttr;
                case QueryConditionType.MemoriesAttr:
                    return QueryAttribute.MemoriesAttr;
                case QueryConditionType.FlashAttr:
                    return QueryAttribute.FlashAttr;
                case QueryConditionType.FlashStartAttr:
                    return QueryAttribute.FlashStartAttr;
                case QueryConditionType.FlashSizeAttr:
                    return QueryAttribute.FlashSizeAttr;
                case QueryConditionType.RamAttr:
                    return QueryAttribute.RamAttr;
                case QueryConditionType.RamStartAttr:
                    return QueryAttribute.RamStartAttr;
                case QueryConditionType.RamSizeAttr:
                    return QueryAttribute.RamSizeAttr;
                case QueryConditionType.EepromAttr:
                    return QueryAttribute.EepromAttr;
                case QueryConditionType.EepromStartAttr:
                    return QueryAttribute.EepromStartAttr;
                case QueryConditionType.EepromSizeAttr:
                    return QueryAttribute.EepromSizeAttr;
                case QueryConditionType.ComponentConditionAttr:
                    return QueryAttribute.ComponentConditionAttr;
                default:
                    // Any unlisted value, including integers cast to QueryConditionType, throws
                    // ArgumentOutOfRangeException naming conditionType. This aborts conversion of
                    // the whole query.
                    throw new ArgumentOutOfRangeException("conditionType");
            }
        }
    }
}
