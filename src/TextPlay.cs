/*
 * Empty Unity component with no fields, methods or behaviour.
 */
using UnityEngine;



using Newtonsoft.Json;

public class TextPlay : MonoBehaviour {

}
