using System.Collections.Generic;

namespace ARC.Forms.UIHelpers
{
    /// <summary>
    /// A Picker that links each displayed string to a value object through a dictionary keyed by
    /// that string. An optional maximum length truncates what is shown.
    /// </summary>
    public  class UIPicker : Xamarin.Forms.Picker
    {
        /// <summary>
        /// Each key is the exact string added to Items. Two entries with the same display text
        /// therefore share one key.
        /// </summary>
        Dictionary<string, object> _dict = new Dictionary<string, object>();

        /// <summary>
        /// -1 means no length limit. Any other value is the maximum number of characters shown.
        /// </summary>
        private int _maxDisplayLength = -1;
        public UIPicker()
        {
        }
        public UIPicker(int maxDisplayLength)
        {
            _maxDisplayLength = maxDisplayLength;
        }



        public void AddItems(string[] items)
        {
            foreach (var item in items)
            {
                AddItem(item);
            }
        }
        /// <summary>
        /// The value's ToString() becomes the display text. For example, with a limit of 5, "Hello
        /// World" is shown as "Hello".
        /// </summary>
        public void AddItem(object val)
        {
            string str = val.ToString();
            if (_maxDisplayLength != -1 && str.Length > _maxDisplayLength)
                str = str.Remove(_maxDisplayLength);

            AddItem(str, val);
        }
        public int Count
        {
            get
            {
                return _dict.Count;
            }
        }
        /// <summary>
        /// The text is truncated before the duplicate check. Text that collides, even only after
        /// truncation, replaces the earlier value and adds no second visible item.
        /// </summary>
        public void AddItem(string str, object val)
        {
            if (_maxDisplayLength != -1 && str.Length > _maxDisplayLength)
                str = str.Remove(_maxDisplayLength);


            if (_dict.ContainsKey(str))
            {
                _dict[str] = val;
                return;
            }
            
            Items.Add(str);
            _dict.Add(str, val);
        }

        /// <summary>
        /// The getter returns null when nothing is selected. Otherwise it looks up the selected
        /// display string in the dictionary.
        /// </summary>
        public object SelectedValue
        {
            get
            {
                if (SelectedIndex < 0 || Items[SelectedIndex] == null)
                    return null;

                string selectedKey = Items[this.SelectedIndex];
                return _dict[selectedKey];
            }
            // The setter counts positions while walking the dictionary and selects the first entry
            // whose value is equal. If none matches, the current selection stays.
            set
            {
                int i = 0;
                foreach (var kvp in _dict)
                {
                    if (kvp.Value.Equals(value))
                    {
                        SelectedIndex = i;
                        break;
                    }

                    i++;
                }
            }
        }
        /// <summary>
        /// The getter returns the display string, which may be truncated, or null when nothing is
        /// selected. The setter selects the first exact match and leaves the selection unchanged if
        /// there is none.
        /// </summary>
        public string SelectedText
        {
            get
            {
                if (SelectedIndex < 0)
                    return null;
                return Items[SelectedIndex];
            }
            set
            {
                int i = 0;
                foreach(string itm in Items)
                {
                    if (itm == value)
                    {
                        SelectedIndex = i;
                        break;
                    }

                    i++;
                }
            }
        }

        /// <summary>
        /// The dictionary and Items are cleared together so lookups and the visible list stay in
        /// step.
        /// </summary>
        public void Clear()
        {
            _dict.Clear();
            Items.Clear();
        }
    }

}
