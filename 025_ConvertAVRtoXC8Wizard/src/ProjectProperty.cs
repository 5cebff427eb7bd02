/*
 * A plain holder for a property name and a list of value strings, with no behavior of its own.
 */
using System.Collections.Generic;

public class ProjectProperty
{
    public string xc8PropertyName;
    public List<string> avrCompatibleValue;
}
