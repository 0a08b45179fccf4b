/*
 * Bindable base class with helpers that create a default instance of a field or bindable property
 * on first access, so callers never get null for these members.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Mivitor.Xampfire.Firestore.Models
{
    public class BindableModel : BindableObject
    {
        /// <summary>
        /// Like BaseModel.GetOrInit: a default field gets a new instance through ref.
        /// </summary>
        public static T GetOrInit<T>(ref T instance)
        {
            if (EqualityComparer<T>.Default.Equals(instance, default(T)))
            {
                instance = (T)Activator.CreateInstance(typeof(T));
            }
            return instance;
        }

        public T GetOrInitProp<T>(BindableProperty property)
        {
            // The stored value is cast to T, so the property must hold a T or null.
            var value = (T)GetValue(property);

            if (EqualityComparer<T>.Default.Equals(value, default(T)))
            {
                value = (T)Activator.CreateInstance(typeof(T));
                // Storing the new instance through SetValue keeps it for later reads and raises
                // the bindable property's change notification.
                SetValue(property, value);
            }

            return value;
        }
    }
}
