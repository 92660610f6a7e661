/*
 * Gives each player a palette colour by index, wrapping past the palette's end. The outfit
 * material slot matching outfitMaterial is recoloured, and the rim and indicator get their own
 * material copies so players never share a tint. The indicator uses the same hue at full
 * saturation. A context-menu helper regenerates a shuffled palette of eight hues.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace _GARTADOR.Players
{
    public class PlayerColorManager : MonoBehaviour
    {
        public Color[] colors = new[]
        {
            Color.red, Color.green, Color.blue
        };

        public void SetColor(Player player, int playerIndex)
        {
            // Wraps the index: with 3 colours, index 4 uses colour 1.
            playerIndex %= colors.Length;

            //Get index of outfit color
            var materialIndex = Array.IndexOf(player.outfitRenderer.sharedMaterials, player.outfitMaterial);
            // Renderer.materials hands back per-renderer instances, so only this player's outfit
            // changes.
            player.outfitRenderer.materials[materialIndex].color = colors[playerIndex];

            var rimRendererMat = new Material(player.rimRenderer.material);
            rimRendererMat.color = colors[playerIndex];
            player.rimRenderer.material = rimRendererMat;
            var indicatorRenderer = player.indicator.GetComponentInChildren<Renderer>();
            var indicatorMat = new Material(indicatorRenderer.material);
            // Keeps hue and value but forces saturation to 1, giving the indicator a stronger
            // version of the player colour.
            Color.RGBToHSV(colors[playerIndex], out var H, out _, out var V);
            var modifiedColor = Color.HSVToRGB(H, 1, V);
            indicatorMat.SetColor("_MainColor", modifiedColor);
            indicatorRenderer.material = indicatorMat;
        }

        [ContextMenu("Fill Colors")]
        private void FillColors()
        {
            var amount = 9;
            // amount - 1 gives 8 hues spaced 1/8 apart: 0, 0.125 and so on up to 0.875.
            Color[] newColors = new Color[amount-1];
            for (int i = 0; i < amount - 1; i++)
            {
                newColors[i] = Color.HSVToRGB(1f / (amount - 1) * i, 0.692f, 0.522f);
            }

            // Reseeds from the current random state, then shuffles by sorting on random keys.
            Random.InitState(Random.Range(int.MinValue, int.MaxValue));
            colors = newColors.OrderBy(o => Random.Range(0f, 1f)).ToArray();
        }
    }
}
