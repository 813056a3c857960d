using UnityEngine;

namespace CalvaLor
{
    /// <summary>
    /// The component on the based-shaders prefab that ShaderManager keeps alive across scenes.
    /// </summary>
    public class ShaderList : MonoBehaviour
    {
    }
}
