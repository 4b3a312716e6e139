using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves background layers vertically at a per-layer fraction of the world scroll.
/// </summary>
public class Parallax : SingletonClass<Parallax>
{
    public List<Transform> parallaxLayers; // Lista de capas
    public List<float> parallaxScales; // Lista de escalas para cada capa
    public float parallaxEffectMultiplier = 0.5f;

    public void MoveParallax(float deltaY)
    {
        // Mueve las capas en Y en funcion de deltaY y la escala de parallax
        for (int i = 0; i < parallaxLayers.Count; i++)
        {
            // parallaxScales must hold at least as many entries as parallaxLayers, in the same
            // order, or indexing throws.
            float parallaxMove = deltaY * parallaxScales[i];

            Vector3 newPosition = new Vector3(parallaxLayers[i].position.x, parallaxLayers[i].position.y + parallaxMove, parallaxLayers[i].position.z);
            parallaxLayers[i].position = newPosition;
        }
    }
}
