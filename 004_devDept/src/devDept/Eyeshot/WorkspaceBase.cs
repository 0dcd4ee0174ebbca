using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using teg = devDept.Eyeshot.Entities;
using Color = System.Drawing.Color;

namespace devDept.Eyeshot
{
	public abstract partial class Workspace : WorkspaceBase, devDept.ISupportWorkManager
	{
		/// <summary>
		/// Selects whether assembly picking resolves to a branch or to a leaf of the block
		/// reference tree.
		/// </summary>
		public enum assemblySelectionType
		{
			Branch,
			Leaf
		}

		/// <summary>
		/// SelectionInfo base class.
		/// </summary>
		public abstract partial class SelectionInfoItemBase : SelectedItemBase
		{
			/// <summary>
			/// Removes the record matching the item under the given block reference path and
			/// reports whether one was removed. With no parents and a non-null selectionItem the
			/// item is top-level, so nothing in the instance list can match and false is returned
			/// without searching.
			/// </summary>
			internal static bool RemoveInstance<T>(Stack<BlockReference> parents, ISelectableItem ent, T selectionItem, List<T> selectionItems, int nSubItems, object[][] subItemsArray) where T : SelectionInfoItemBase, new()
			{
				if (parents == null || parents.Count == 0)
				{
					if (selectionItem != null)
						return false;
				}
				// A probe record is built with the same parents and sub-item layout so that Equals
				// can compare it against stored records; only the first match is removed.
				T selName = new T();
				selName.Init(parents, ent, -1, -1, nSubItems, subItemsArray);

				for (int i = 0; i < selectionItems.Count; ++i)
				{
					T selectionItemInstance = selectionItems[i];
					if (selName.Equals(selectionItemInstance))
					{
						// Returning straight after RemoveAt keeps the loop index valid; duplicates
						// beyond the first stay in the list.
						selectionItems.RemoveAt(i);
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Without parents the record passed in is returned as is, even if it is not in the
			/// list. With parents the list is searched for a record equal to one built from the
			/// same path and item, and null is returned when none matches.
			/// </summary>
			public static T FindInstance<T>(Stack<BlockReference> parents, ISelectableItem ent, T selectionItem, List<T> selectionItemsInstances) where T : SelectionInfoItemBase, new()
			{
				if (parents == null || parents.Count == 0)
				{
					if (selectionItem != null)
						return selectionItem;
				}
				T selName = new T();
				selName.Init(parents, ent);
				foreach (var item in selectionItemsInstances)
				{
					if (selName.Equals(item))
					{
						return item;
					}
				}

				return null;
			}
		}

		public class SelectionInfoSubItems : SelectionInfoItemBase
		{
			public SelectionInfo[] SubItems;

			public SelectionInfoSubItems()
			{
			}

			public SelectionInfoSubItems(teg.Entity entity)
			  : base(entity)
			{
			}

			public SelectionInfoSubItems(Stack<BlockReference> parents, teg.Entity entity)
			  : base(parents, entity)
			{
			}

			public void InitSubItems(int nSubItems)
			{
				// Zero or negative counts, including the default -1, leave SubItems unchanged, so
				// it may stay null.
				if (nSubItems > 0)
				{
					SubItems = new SelectionInfo[nSubItems];
				}
			}

			/// <summary>
			/// The base initialisation runs first, then the sub-item array is sized from nSubItems.
			/// </summary>
			public override void Init(Stack<BlockReference> parents, ISelectableItem item, int subItemIndex = -1, int shellIndex = -1, int nSubItems = -1, object[][] subItemsArray = null)
			{
				base.Init(parents, item, subItemIndex, shellIndex, nSubItems, subItemsArray);
				InitSubItems(nSubItems);
			}

			private static string GetElementTypeName<T>(selectionFilterType selectionFilter) where T : class
			{
				// Any filter other than Edge, Face or Vertex falls back to the lowercase "vertices
				// " label. Every label ends with a trailing space.
				string eleType = "vertices ";
				switch (selectionFilter)
				{
					case selectionFilterType.Edge:
						eleType = "Edges ";
						break;
					case selectionFilterType.Face:
						eleType = "Faces ";
						break;
					case selectionFilterType.Vertex:
						eleType = "Vertices ";
						break;
				}
				return eleType;
			}

			/// <summary>
			/// If at least one of the SelectionInfo items is selected returns true. Otherwise false.
			/// </summary>
			/// <param name="selection"></param>
			/// <returns></returns>
			internal static bool IsSelectionInfoItemsListInstance<T>(List<T> selection) where T : SelectionInfoSubItems
			{
				if (selection == null)
					return false;

				foreach (T sei in selection)
				{
					if (SelectionInfoSubItems.IsSelectionInfoArrayInstance(sei.SubItems))
						return true;
				}
				return false;
			}

			/// <summary>
			/// If at least one of the SelectionInfo items is selected returns true. Otherwise false.
			/// </summary>
			/// <param name="selection"></param>
			/// <returns></returns>
			internal static bool IsSelectionInfoArrayInstance(SelectionInfo[] selection)
			{
				if (selection == null)
					return false;

				foreach (SelectionInfo si in selection)
				{
					// An element whose filter is not Entity counts as a face, edge or vertex
					// selection. The elements are read without a null check, so every slot must be
					// filled.
					if (si.selectionFilter_ != selectionFilterType.Entity)
						return true;
				}
				return false;
			}

			/// <summary>
			/// Returns true as soon as any element has the given status flag set.
			/// </summary>
			internal static bool IsSelectionInfoArrayInstance(SelectionInfo[] selection, selectionStatusType st)
			{
				if (selection == null)
					return false;

				foreach (SelectionInfo si in selection)
				{
					if (si.IsFlagSet(st))
						return true;
				}
				return false;
			}

			/// <summary>
			/// Temporary status is cleared flag by flag, so records and any other flags survive.
			/// Every other status drops all records, and the entity is invalidated only when some
			/// sub-item selection existed. In both cases the entity's selection mode returns to
			/// Entity.
			/// </summary>
			internal static void ClearSubItemsSelection(selectionStatusType statusType, ISelectableSubItems selectableEntity, List<SelectionInfoSubItems> selection)
			{
				if (statusType == selectionStatusType.Temporary)
				{
					//Removes at entity level the temporary status for its sub-items
					foreach (SelectionInfoSubItems sei in selection)
					{
						// SubItems must be non-null here; records created with a non-positive
						// sub-item count would fail.
						for (int i = 0; i < sei.SubItems.Length; ++i)
						{
							sei.SubItems[i].UnsetFlag(statusType);
						}
					}
				}
				else
				{
					// The check must run before Clear, because afterwards the list is empty and no
					// invalidation would happen.
					if (IsSelectionInfoItemsListInstance(selection))
						((teg.Entity) selectableEntity).Invalidate = true;

					//Removes entire entities in selection
					selection.Clear();
				}

				selectableEntity.SelectionMode = selectionFilterType.Entity;
			}
		}


		public class SelectionInfoSubItemsArray : SelectionInfoItemBase
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)] private SelectionInfo[][] subItems;

			public SelectionInfoSubItemsArray()
			{
			}

			internal SelectionInfo[][] GetSubItems()
			{
				return subItems;
			}

			internal void SetSubItems(SelectionInfo[][] value)
			{
				subItems = value;
			}

			public SelectionInfoSubItemsArray(Stack<BlockReference> parents, ISelectableItem item) : base(parents, item)
			{
			}

			/// <summary>
			/// One inner array is made per outer element, each sized to its counterpart. For
			/// example, inners with lengths 3 and 5 give arrays of 3 and 5 null slots. A null
			/// inners leaves the existing arrays in place.
			/// </summary>
			public void InitSubItemsArray(object[][] inners)
			{
				if (inners != null)
				{
					SetSubItems(new SelectionInfo[inners.GetLength(0)][]);
					for (int i = 0; i < GetSubItems().GetLength(0); ++i)
					{
						GetSubItems()[i] = new SelectionInfo[inners[i].Length];
					}
				}
			}

			/// <summary>
			/// The jagged sub-item arrays are shaped from subItemsArray after the base
			/// initialisation.
			/// </summary>
			public override void Init(Stack<BlockReference> parents, ISelectableItem item, int subItemIndex = -1, int shellIndex = -1, int nSubItems = -1, object[][] subItemsArray = null)
			{
				base.Init(parents, item, subItemIndex, shellIndex, nSubItems, subItemsArray);
				InitSubItemsArray(subItemsArray);
			}

			/// <summary>
			/// If at least one of the SelectionInfo items is selected returns true. Otherwise false.
			/// </summary>
			/// <param name="selection"></param>
			/// <returns></returns>
			internal static bool IsSelectionInfoArrayInstance(SelectionInfo[][] selection, selectionStatusType st)
			{
				if (selection == null)
					return false;

				for (int i = 0; i < selection.GetLength(0); ++i)
				{
					// Every slot must hold a SelectionInfo before this runs, since
					// InitSubItemsArray only allocates null slots.
					for (int j = 0; j < selection[i].Length; ++j)
					{
						if (selection[i][j].IsFlagSet(st))
							return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Event arguments for View Changed event.
		/// </summary>
		public class ViewChangedEventArgs : HandledEventArgs
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)] private viewType viewType;

			public ViewChangedEventArgs(viewType viewType)
			{
				this.viewType = viewType;
			}
			public viewType ViewType
			{
				get { return viewType; }
			}
		}
	}

	public abstract partial class Workspace
	{
		/// <summary>
		/// Used when the SelectedItems collection changes.
		/// </summary>
		/// <param name="sender">The list that triggers the event.</param>
		/// <param name="e">Newly added items.</param>
		public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
		public delegate void DesignTimeFuncHandler();

		/// <summary>
		/// Used when the ActiveView changes.
		/// </summary>
		/// <param name="sender">The workspace that triggers the event.</param>
		/// <param name="e">The event related to change of view.</param>
		public delegate void ViewChangedEventHandler(object sender, ViewChangedEventArgs e);

		public delegate void BoundingBoxChangedHandler(object sender);
		public delegate void NavigationTimerHandler(object sender, EventArgs e);

		/// <summary>
		/// Used whenever an error is triggered.
		/// </summary>
		/// <param name="sender">The object related to the error.</param>
		/// <param name="args">The error and the object.</param>
		public delegate void ErrorEventHandler(object sender, ErrorOccurredEventArgs args);

		/// <summary>
		/// Called for a transparent entity that has been rendered.
		/// </summary>
		/// <param name="gfxData">RenderParams</param>
		/// <param name="ent">Entity</param>
		/// <param name="attributes">GfxAttributesWire.</param>
		public delegate void DrawTransparentEntityRenderedDelegate(RenderParams gfxData, Entity ent, GfxAttributesWire attributes);

		/// <summary>
		/// Called for an entity drawn for selection.
		/// </summary>
		/// <param name="ent">Entity</param>
		/// <param name="data">GfxDrawForSelectionParams</param>
		public delegate void DrawForSelectionEntityDelegate(Entity ent, GfxDrawForSelectionParams data);

		public delegate void CameraMoveEventHandler(object sender, CameraMoveEventArgs e);

		/// <summary>
		/// Defines what eye the billboards have.
		/// </summary>
		public enum CameraEyePosType
		{
			/// <summary>
			/// Left eye position
			/// </summary>
			Left,

			/// <summary>
			/// Right eye position
			/// </summary>
			Right,
			/// <summary>
			/// Both at the same position.
			/// </summary>
			Center
		}
	}

	public partial class Workspace
	{
		public delegate void drawCallback(DrawEntitiesParams myParams);

		internal delegate void DrawEntityCallback(DrawParams p, teg.Entity entity, bool idAndPattern, GfxAttributesWire attributes);
		internal delegate void SimpleCallback();
		internal delegate void DrawSceneCallback(DrawSceneParams p);
		internal delegate void DrawEntityAttributesCallback(DrawParams p, teg.Entity entity, GfxAttributesWire attributes);
		private delegate void EntityCallback(teg.Entity entity);
		internal delegate void DrawSceneOverlayCallback(DrawSceneParams p);
		internal delegate void SetShaderParamsCallback(ShaderParameters shaderParams, DrawParams drawParams, teg.entityNatureType entityNature, Color v, devDept.Graphics.Material m, bool selected, Color selectionColor, bool selectionColorOverridesMaterial);

		/// <summary>Delegate that may be used for speficifying arbitrary code that draws in "selection mode" after all the entities of the Workspace.</summary>
		public delegate void drawForSelectionCallback(DrawEntitiesParams myParams);
	}
}
