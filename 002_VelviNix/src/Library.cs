/*
 * Keeps one shared, integer-keyed store of items per type T, reached through GetInstance; the
 * dictionary is static, so every caller using the same T sees the same items. Add without an index
 * returns the key of an equal item, found by Equals, or else uses the largest key plus one: keys 0
 * and 5 give 6, and an empty store gives 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelviNix {
    public class Library<T> where T : new() {
        private static readonly Dictionary<int, T> _items = new Dictionary<int, T>();
        private static Library<T> _instance;

        private Library() { }

        public static Library<T> GetInstance() {
            if (_instance == null) {
                _instance = new Library<T>();
                return _instance;
            }
            return _instance;
        }

        public int Add(T item) {
            if (item == null) throw new ArgumentNullException();
            // Check if already has this item
            foreach (var key in _items.Keys) {
                if (_items[key].Equals(item))
                    return key;
            }
            
            //No item found add new One and output its index number
            var index = _items.Any() ? _items.Keys.Max() + 1 : 0;
            _items.Add(index,item);
            return index;
        }

        /// <summary>
        /// Overwrites whatever is stored at index, with no duplicate check.
        /// </summary>
        public void Add(T item, int index) {
            if (_items.ContainsKey(index)){
                _items[index] = item;
                return;
            }
            _items.Add(index,item);
        }

        /// <summary>
        /// A missing key returns default(T) instead of throwing.
        /// </summary>
        public T this[int index] {
            get {
                if (_items.ContainsKey(index))
                    return _items[index];
                return default(T);
            }
        }
    }
}
