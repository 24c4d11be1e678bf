/*
 * Builds a list that pairs every value of an enum type with its translation from the injected
 * Localizator, in the order Enum.GetValues returns them, which is by underlying value.
 */
using GALLANIX.Localization;
using GALLANIX.MVVM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELTALIA.Utilities
{
    public class EnumUtilities
    {
        private Localizator _localizator;

        public EnumUtilities(Localizator localizator)
        {
            _localizator = localizator;
        }

        public List<EnumItem<T>> GetEnumList<T>() where T : struct, IConvertible
        {
            var items = new List<EnumItem<T>>();
            foreach (var value in Enum.GetValues(typeof(T)).Cast<T>())
            {
                items.Add(new EnumItem<T>(value, _localizator.GetTranslationForEnum<T>(value)));
            }
            return items;
        }
    }
}
