/*
 * Marker attributes that leave a member unset when CSVParser reads a row, one for fields and one
 * for properties.
 */
using System;

namespace CommonFramework
{
    /// <summary>
    /// CSVColumnIgnoreAttribute
    /// <para>[F/CSVColumnIgnoreAttribute.cs]</para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CSVColumnIgnoreField : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class CSVColumnIgnoreProperty : Attribute { }
}
