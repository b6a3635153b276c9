/*
 * Attribute that carries a DefaultPath string, empty unless passed to the constructor.
 */
using System;

public class LanguageAttribute : Attribute
{
    public string DefaultPath = string.Empty;

    public LanguageAttribute()
    {

    }

    public LanguageAttribute(string path)
    {
        this.DefaultPath = path;
    }

}
