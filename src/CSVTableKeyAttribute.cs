/*
 * Marker attributes for the members whose parsed values are joined to form each row's dictionary
 * key in CSVParser.
 */
using System;

namespace CommonFramework
{
    /// <summary>
    /// CSVTableKeyAttribute
    /// <para>[F/CSVTableKeyAttribute.cs]</para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CSVTableKeyField : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class CSVTableKeyProperty : Attribute { }
}
