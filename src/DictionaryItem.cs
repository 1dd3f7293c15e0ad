/*
 * Holds a key and culture with three snapshots of one value (original, last saved and current) and
 * reports whether the current value differs from either of the other two.
 */
using PropertyChanged;

namespace ACME
{
    [AddINotifyPropertyChangedInterface]
    public class DictionaryItem
    {
        // 可以被修改，这个将被回写到ET
        public string Key { get; set; }

        // 可以被修改，这个将被回写到ET
        public string Culture { get; set; }

        // 不要修改，外界请勿修改
        public string OrigValue { get; set; }

        // 不要修改，外界请勿修改
        public string OldValue { get; set; }

        // 可以修改，
        public string CurrentValue { get; set; }

        /// <summary>
        /// String != compares contents, so two nulls count as equal here.
        /// </summary>
        public bool DiffFromOrig
        {
            // 修改过
            get { return OrigValue != CurrentValue; }
        }

        public bool Dirty
        {
            // 与存盘值不同
            get { return OldValue != CurrentValue; }
        }
    }
}
