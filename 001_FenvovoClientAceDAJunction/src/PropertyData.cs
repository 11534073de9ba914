/*
 * Keeps a reflected property with a display name and description, so entries can be shown by name,
 * tested for equality and sorted. Equality needs both the name and the PropertyInfo to match,
 * while hashing and ordering use only the name.
 */
using System;
using System.Reflection;

namespace Fenvovo.ClientAce.DA_Junction
{
    /// <summary>
    /// Class containing the property data
    /// </summary>
    class PropertyData : IComparable
    {
        #region Private Members

        private PropertyInfo m_PropertyInfo;
        private string m_PropertyName = string.Empty;
        private string m_PropertyDescription = string.Empty;

        #endregion

        #region Public properties
        public PropertyInfo PropertyInfo
        {
            get { return m_PropertyInfo; }
            set { m_PropertyInfo = value; }
        }

        public string PropertyName
        {
            get { return m_PropertyName; }
            set { m_PropertyName = value; }
        }

        public string PropertyDescription
        {
            get { return m_PropertyDescription; }
            set { m_PropertyDescription = value; }
        }
        #endregion

        /// <summary>
        /// Lists and combo boxes that call ToString show just the name.
        /// </summary>
        public override string ToString()
        {
            return PropertyName;
        }

        /// <summary>
        /// Anything that is not a PropertyData is unequal; otherwise the names must match and the
        /// two PropertyInfo values must compare equal with ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            PropertyData property = obj as PropertyData;
            if (property != null
                && PropertyName == property.PropertyName
                && PropertyInfo == property.PropertyInfo)
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Equal entries share their name, so the name's hash fits Equals.
            return PropertyName == null ? 0 : PropertyName.GetHashCode();
        }

        #region IComparable Members

        /// <summary>
        /// Orders by name, so "Alpha" against "Beta" gives a negative result; a null or
        /// non-PropertyData argument returns -1, placing this entry first.
        /// </summary>
        public int CompareTo(object obj)
        {
            PropertyData property = obj as PropertyData;
            if (property != null)
            {
                return PropertyName.CompareTo(property.PropertyName);
            }
            return -1;
        }

        #endregion
    }
}
