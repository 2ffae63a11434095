/*
 * Wraps a WinForms ImageList and keeps its own key-to-index map, so lookups by key read a
 * dictionary. Add appends an image and records its position; RemoveByKey removes it from both and
 * shifts later positions down so the map keeps matching the list.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.Infrastructure
{
    internal class ImageListEx
    {
        /// <summary>
        /// Key to position in ImageList.Images, kept in step by Add and RemoveByKey.
        /// </summary>
        private Dictionary<string, int> m_keyIndexMap = new Dictionary<string, int>();

        public ImageListEx()
        {
            this.ImageList = new ImageList();
        }

        public ImageList ImageList
        {
            get;
            private set;
        }

        public ColorDepth ColorDepth
        {
            get
            {
                return ImageList.ColorDepth;
            }
            set
            {
                ImageList.ColorDepth = value;
            }
        }

        public Color TransparentColor
        {
            get
            {
                return ImageList.TransparentColor;
            }
            set
            {
                ImageList.TransparentColor = value;
            }
        }

        public Size ImageSize
        {
            get
            {
                return ImageList.ImageSize;
            }
            set
            {
                ImageList.ImageSize = value;
            }
        }

        public void Add(string key, Image image)
        {
            this.ImageList.Images.Add(key, image);
            // The new image is last, so its index is Count - 1; adding an existing key points the
            // map at the newer entry.
            m_keyIndexMap[key] = this.ImageList.Images.Count - 1;
        }

        public void Add(string key, Icon icon)
        {
            this.ImageList.Images.Add(key, icon);
            m_keyIndexMap[key] = this.ImageList.Images.Count - 1;
        }

        /// <summary>
        /// Returns -1 for unknown keys, like ImageList's own IndexOfKey.
        /// </summary>
        public int IndexOfKey(string key)
        {
            int index;
            if (m_keyIndexMap.TryGetValue(key, out index))
            {
                return index;
            }
            return -1;
        }

        public bool ContainsKey(string key)
        {
            return m_keyIndexMap.ContainsKey(key);
        }

        public void RemoveByKey(string key)
        {
            // The position is read before removal so later entries can be shifted after it.
            int removedIndex = this.ImageList.Images.IndexOfKey(key);
            m_keyIndexMap.Remove(key);
            this.ImageList.Images.RemoveByKey(key);
            if (removedIndex >= 0)
            {
                // Iterates a copy of the keys because values change inside the loop. For example,
                // with a at 0, b at 1 and c at 2, removing b moves c to 1.
                foreach (string k in new List<string>(m_keyIndexMap.Keys))
                {
                    if (m_keyIndexMap[k] > removedIndex)
                    {
                        m_keyIndexMap[k]--;
                    }
                }
            }
        }
    }
}
