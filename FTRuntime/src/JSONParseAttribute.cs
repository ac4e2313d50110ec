/*
 * Declares a member-less attribute with a parameterless constructor, usable purely as a marker.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using System;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class JSONParseAttribute : Attribute
{
    public JSONParseAttribute() { }
}
