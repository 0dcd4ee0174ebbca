// Stands in for the devDept Eyeshot drawing parameters and selection records handed to entities and handlers: plain data.
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>What an entity is given when it is drawn.</summary>
    public class DrawParams
    {
        public RenderContextBase RenderContext { get; set; }
        public ShaderParameters ShaderParams { get; set; }
        public bool Selected { get; set; }
        public Viewport Viewport { get; set; }
    }

    public class RenderParams : DrawParams
    {
    }

    public class CompileParams
    {
        public RenderContextBase RenderContext { get; set; }
    }

    public class GfxAttributesWire
    {
    }

    public class GfxDrawForSelectionParams
    {
    }

    public class ErrorOccurredEventArgs : EventArgs
    {
    }

    public class CameraMoveEventArgs : EventArgs
    {
    }

    /// <summary>Something the user can pick.</summary>
    public interface ISelectableItem
    {
    }

    /// <summary>An item whose parts (faces, edges, vertices) can be picked one by one.</summary>
    public interface ISelectableSubItems : ISelectableItem
    {
        selectionFilterType SelectionMode { get; set; }
    }

    public enum selectionFilterType
    {
        Entity,
        Face,
        Edge,
        Vertex
    }

    [Flags]
    public enum selectionStatusType
    {
        Temporary = 2
    }

    /// <summary>The pick of one part of an item, with status flags.</summary>
    public class SelectionInfo
    {
        internal selectionFilterType selectionFilter_;
        private selectionStatusType status;

        public bool IsFlagSet(selectionStatusType flag) => (status & flag) != 0;

        public void UnsetFlag(selectionStatusType flag) => status &= ~flag;
    }

    /// <summary>A picked item and the block references it was reached through.</summary>
    public abstract class SelectedItemBase
    {
        public ISelectableItem Item { get; set; }
        public Stack<BlockReference> Parents { get; set; }
        public int SubItemIndex { get; set; } = -1;

        protected SelectedItemBase() { }

        protected SelectedItemBase(ISelectableItem item) : this(null, item) { }

        protected SelectedItemBase(Stack<BlockReference> parents, ISelectableItem item)
        {
            Init(parents, item);
        }

        public virtual void Init(Stack<BlockReference> parents, ISelectableItem item, int subItemIndex = -1, int shellIndex = -1, int nSubItems = -1, object[][] subItemsArray = null)
        {
            Parents = parents == null ? null : new Stack<BlockReference>(new Stack<BlockReference>(parents));
            Item = item;
            SubItemIndex = subItemIndex;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is SelectedItemBase other) || !ReferenceEquals(Item, other.Item) || SubItemIndex != other.SubItemIndex)
                return false;
            BlockReference[] a = Parents?.ToArray() ?? new BlockReference[0], b = other.Parents?.ToArray() ?? new BlockReference[0];
            if (a.Length != b.Length)
                return false;
            for (int i = 0; i < a.Length; i++)
                if (!ReferenceEquals(a[i], b[i]))
                    return false;
            return true;
        }

        public override int GetHashCode() => Item?.GetHashCode() ?? 0;
    }

}

namespace devDept
{
    /// <summary>Lets a caller run long jobs on the workspace.</summary>
    public interface ISupportWorkManager
    {
    }
}
