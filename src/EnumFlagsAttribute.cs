/*
 * Empty PropertyAttribute subclass that serves only as a marker on serialized fields.
 */
using UnityEngine;

public class EnumFlagsAttribute : PropertyAttribute
{
}
