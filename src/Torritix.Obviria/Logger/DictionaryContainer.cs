/*
 * Presents a non-generic IDictionary as a string-keyed ILogPropertyDictionary, passing every read
 * and write straight to the wrapped dictionary instead of copying it. LoggingEvent.Properties
 * returns one of these around the wrapped log4net event's Properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace Torritix.Obviria.Logger
{

    sealed class DictionaryContainer : ILogPropertyDictionary
    {

        /// <summary>
        /// The wrapped dictionary itself. No copy is taken, so a change made through it or through
        /// this wrapper is seen by both.
        /// </summary>
        readonly IDictionary _Dictionary;

        public DictionaryContainer(IDictionary dictionary)
        {

            _Dictionary = dictionary;

        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {

            // Each key is cast to string only when it is reached, so a dictionary holding a
            // non-string key throws InvalidCastException partway through enumeration.
            return _Dictionary.Cast<DictionaryEntry>()
                              .Select(entry => new KeyValuePair<string, object>((string) entry.Key, entry.Value))
                              .GetEnumerator();

        }

        IEnumerator IEnumerable.GetEnumerator()
        {

            return GetEnumerator();

        }

        public void Add(KeyValuePair<string, object> item)
        {

            _Dictionary.Add(item.Key, item.Value);

        }

        public void Clear()
        {

            _Dictionary.Clear();

        }

        public bool Contains(KeyValuePair<string, object> item)
        {

            // Compares with static object.Equals, so a stored null matches an item whose value is
            // null.
            return Equals(_Dictionary[item.Key], item.Value);

        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {

            // Writes entries in enumeration order from arrayIndex onward. For example, three
            // entries with arrayIndex 2 fill slots 2, 3 and 4, and an array that is too short
            // throws at the first slot past its end.
            foreach (var item in this)
            {

                array[arrayIndex++] = item;

            }

        }

        public bool Remove(KeyValuePair<string, object> item)
        {

            if (Equals(_Dictionary[item.Key], item.Value))
            {

                _Dictionary.Remove(item.Key);

                return true;

            }

            return false;

        }

        public bool ContainsKey(string key)
        {

            return _Dictionary.Contains(key);

        }

        public void Add(string key, object value)
        {

            _Dictionary.Add(key, value);

        }

        public bool Remove(string key)
        {

            _Dictionary.Remove(key);

            return true;

        }

        public bool TryGetValue(string key, out object value)
        {

            value = _Dictionary[key];

            return value != null;

        }

        public object this[string key]
        {

            get => _Dictionary[key];
            set => _Dictionary[key] = value;

        }

        public int Count => _Dictionary.Count;

        public bool IsReadOnly => _Dictionary.IsReadOnly;

        /// <summary>
        /// Keys and Values are snapshot lists built on each read, so changing them does not change
        /// the wrapped dictionary.
        /// </summary>
        public ICollection<string> Keys => _Dictionary.Keys.Cast<string>().ToList();

        public ICollection<object> Values => _Dictionary.Values.Cast<object>().ToList();

    }

}
