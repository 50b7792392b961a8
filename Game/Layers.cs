/*
 * Wraps each of the project's fixed layer indices in a Layer value that gives both the index,
 * usable anywhere an int layer is taken through the implicit conversion, and the one-bit mask for
 * layer-mask queries.
 */
using UnityEngine;

/// <summary>
/// The project's render/physics layers by name, so code never writes a layer number.
/// </summary>
public static class Layers
{
    public struct Layer
    {
        public readonly int Index;

        public Layer(int index)
        {
            Index = index;
        }

        public int Mask
        {
            // World (index 8) gives 1 << 8 = 256; masks of several layers are combined with |.
            get { return 1 << Index; }
        }

        public void ApplyToObject(GameObject go, bool applyToChildren)
        {
            go.layer = Index;
            if (applyToChildren)
            {
                // Every descendant is reached, not only direct children, because each child call
                // passes true again.
                foreach (Transform child in go.transform)
                {
                    ApplyToObject(child.gameObject, true);
                }
            }
        }

        public static implicit operator int(Layer layer)
        {
            return layer.Index;
        }
    }

    public static readonly Layer UI = new Layer(5);
    public static readonly Layer World = new Layer(8);
    public static readonly Layer UI_World3D = new Layer(9);
    public static readonly Layer Default = new Layer(0);
    public static readonly Layer Player = new Layer(10);
    public static readonly Layer PlayerBystander = new Layer(11);
    public static readonly Layer PlayerOpponent = new Layer(12);
    public static readonly Layer PlayerChaser = new Layer(13);
    public static readonly Layer PlayerCorpse = new Layer(14);
    // The pavement's boxes.
    public static readonly Layer Ground = new Layer(15);
}
