/*
 * Holds a string-to-string map, created empty, in its public topic field.
 */
using UnityEngine;
using System.Collections.Generic;

public class TanslationData {
    public Dictionary<string, string> topic = new Dictionary<string, string>();
}
