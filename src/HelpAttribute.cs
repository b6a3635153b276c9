/*
 * Field attribute holding one help string, set once at construction.
 */
using UnityEngine;
using System;

[AttributeUsage (AttributeTargets.Field, Inherited = true)]
public class HelpAttribute : PropertyAttribute
{
    public readonly string text;

    public HelpAttribute (string text)
    {
        this.text = text;
    }
}
