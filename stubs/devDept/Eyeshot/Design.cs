// Stands in for the devDept Eyeshot viewport control (Workspace, Design). It is a renderer, so it is not rebuilt: a plain WPF control that keeps the scene's state, maps between model and screen with its camera, and raises the events the program subscribes to; it draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>The WPF control under every workspace.</summary>
    public abstract class WorkspaceBase : System.Windows.Controls.Control
    {
    }

    public abstract partial class Workspace
    {
        /// <summary>What a block reference's custom drawing is given.</summary>
        public class DrawEntitiesParams
        {
            public Workspace Workspace { get; set; }
            public DrawParams DrawParams { get; set; }
        }

        /// <summary>What the scene's overlay drawing is given.</summary>
        public class DrawSceneParams
        {
        }

        /// <summary>A picked item.</summary>
        public class SelectedItem : SelectedItemBase
        {
            public SelectedItem(ISelectableItem item) : base(item) { }
        }

        public class SelectionChangedEventArgs : EventArgs
        {
            public IList<SelectedItem> AddedItems { get; }
            public IList<SelectedItem> RemovedItems { get; }

            public SelectionChangedEventArgs(IList<SelectedItem> addedItems, IList<SelectedItem> removedItems)
            {
                AddedItems = addedItems;
                RemovedItems = removedItems;
            }
        }

        public abstract partial class SelectionInfoItemBase
        {
            protected SelectionInfoItemBase() { }

            protected SelectionInfoItemBase(Entity entity) : base(entity) { }

            protected SelectionInfoItemBase(Stack<BlockReference> parents, ISelectableItem item) : base(parents, item) { }
        }
    }

    /// <summary>The scene: entities, blocks, layers, materials, line types and viewports, with a camera mapping model to screen.</summary>
    public abstract partial class Workspace
    {
        private readonly List<SelectedItem> selection = new List<SelectedItem>();
        private Point3D boxMin, boxMax;

        protected Workspace()
        {
            Focusable = true;
        }

        public EntityList Entities { get; } = new EntityList();
        public BlockKeyedCollection Blocks { get; } = new BlockKeyedCollection();
        public LayerKeyedCollection Layers { get; } = new LayerKeyedCollection();
        public MaterialKeyedCollection Materials { get; } = new MaterialKeyedCollection();
        public LineTypeKeyedCollection LineTypes { get; } = new LineTypeKeyedCollection();
        public List<Viewport> Viewports { get; } = new List<Viewport> { new Viewport() };
        public Viewport ActiveViewport => Viewports[0];
        public RenderContextBase RenderContext { get; } = new RenderContextBase();
        public DisplayModeSettingsRendered Rendered { get; } = new DisplayModeSettingsRendered();
        public SelectionSettings Selection { get; } = new SelectionSettings();
        public Dictionary<cursorType, Cursor> CursorTypes { get; } = new Dictionary<cursorType, Cursor>();
        public actionType ActionMode { get; set; }
        public orientationType OrientationMode { get; set; } = orientationType.UpAxisZ;
        public bool AnimateCamera { get; set; } = true;
        public int PickBoxSize { get; set; } = 5;
        public double GroundPlaneDistance { get; set; }

        /// <summary>The drawing area in pixels.</summary>
        public System.Drawing.Size Size => new System.Drawing.Size((int)ActualWidth, (int)ActualHeight);

        public event SelectionChangedEventHandler SelectionChanged;
        public event ViewChangedEventHandler ViewChanged;

        /// <summary>Marks the scene for drawing again; here nothing is drawn.</summary>
        public void Invalidate() => InvalidateVisual();

        public void Clear()
        {
            selection.Clear();
            Entities.Clear();
            Blocks.Clear();
            Materials.Clear();
            LineTypes.Clear();
            Layers.Clear();
        }

        /// <summary>The bounding box of the visible entities.</summary>
        public void UpdateBoundingBox()
        {
            boxMin = boxMax = null;
            foreach (Entity e in Entities.Where(e => e.Visible))
            {
                e.Regen();
                if (e.BoxMin == null)
                    continue;
                boxMin = boxMin == null ? e.BoxMin : new Point3D(Math.Min(boxMin.X, e.BoxMin.X), Math.Min(boxMin.Y, e.BoxMin.Y), Math.Min(boxMin.Z, e.BoxMin.Z));
                boxMax = boxMax == null ? e.BoxMax : new Point3D(Math.Max(boxMax.X, e.BoxMax.X), Math.Max(boxMax.Y, e.BoxMax.Y), Math.Max(boxMax.Z, e.BoxMax.Z));
            }
        }

        /// <summary>Centres the camera on the entities and zooms so that they fill the view.</summary>
        public void ZoomFit()
        {
            UpdateBoundingBox();
            if (boxMin == null)
                return;
            Camera camera = ActiveViewport.Camera;
            camera.Target = (boxMin + boxMax) / 2;
            double size = Math.Max(boxMin.DistanceTo(boxMax), 1e-9);
            double pixels = Math.Max(1, Math.Min(ActualWidth, ActualHeight));
            camera.ZoomFactor = pixels / size;
        }

        /// <summary>Zooms on the screen rectangle between two corners.</summary>
        public void ZoomWindow(System.Drawing.Point corner1, System.Drawing.Point corner2)
        {
            Camera camera = ActiveViewport.Camera;
            Point3D a = ScreenToCameraPlane(corner1), b = ScreenToCameraPlane(corner2);
            camera.Target = (a + b) / 2;
            double w = Math.Max(Math.Abs(corner2.X - corner1.X), 1), h = Math.Max(Math.Abs(corner2.Y - corner1.Y), 1);
            camera.ZoomFactor *= Math.Min(Math.Max(ActualWidth, 1) / w, Math.Max(ActualHeight, 1) / h);
        }

        /// <summary>Moves the camera so that the model under one screen point comes under another.</summary>
        public void PanCamera(System.Drawing.Point from, System.Drawing.Point to, bool animate = false)
        {
            Camera camera = ActiveViewport.Camera;
            Vector3D shift = camera.ToWorld(new Vector3D(from.X - to.X, to.Y - from.Y, 0) / camera.ZoomFactor);
            camera.Target = camera.Target + shift;
        }

        /// <summary>Screen coordinates of a model point: x from the left, y from the bottom, z the depth.</summary>
        public Point3D WorldToScreen(double x, double y, double z) => WorldToScreen(new Point3D(x, y, z));

        public Point3D WorldToScreen(Point3D p)
        {
            Camera camera = ActiveViewport.Camera;
            Vector3D c = camera.ToCamera(new Vector3D(camera.Target, p));
            return new Point3D(ActualWidth / 2 + c.X * camera.ZoomFactor, ActualHeight / 2 + c.Y * camera.ZoomFactor, c.Z);
        }

        /// <summary>The model point under a screen point (y from the top), on the plane through the camera target.</summary>
        private Point3D ScreenToCameraPlane(System.Drawing.Point p)
        {
            Camera camera = ActiveViewport.Camera;
            Vector3D c = new Vector3D((p.X - ActualWidth / 2) / camera.ZoomFactor, (ActualHeight - p.Y - ActualHeight / 2) / camera.ZoomFactor, 0);
            return camera.Target + camera.ToWorld(c);
        }

        /// <summary>Where the line of sight through a screen point (y from the top) meets a plane; false when it runs parallel to it.</summary>
        public bool ScreenToPlane(System.Drawing.Point mouse, Plane plane, out Point3D point)
        {
            Point3D onSight = ScreenToCameraPlane(mouse);
            Vector3D sight = ActiveViewport.Camera.ViewNormal;
            double along = Vector3D.Dot(sight, plane.AxisZ);
            if (Math.Abs(along) < 1e-12)
            {
                point = null;
                return false;
            }
            double t = Vector3D.Dot(new Vector3D(onSight, plane.Origin), plane.AxisZ) / along;
            point = onSight + sight * t;
            return true;
        }

        /// <summary>Turns the camera to a standard view and reports the change.</summary>
        public void SetView(viewType view, bool zoomFit = false, bool animate = false)
        {
            (double azimuth, double elevation) = ViewAngles(view);
            // Looking down Z at first; elevation tilts the camera from the top, azimuth turns it about Z.
            Quaternion q = new Quaternion(Vector3D.AxisZ, azimuth + 90) * new Quaternion(Vector3D.AxisX, 90 - elevation);
            ActiveViewport.Camera.Rotation = q;
            if (zoomFit)
                ZoomFit();
            ViewChanged?.Invoke(this, new ViewChangedEventArgs(view));
        }

        private static (double, double) ViewAngles(viewType view)
        {
            switch (view)
            {
                case viewType.Top: return (-90, 90);
                case viewType.Bottom: return (-90, -90);
                case viewType.Front: return (-90, 0);
                case viewType.Rear: return (90, 0);
                case viewType.Left: return (180, 0);
                case viewType.Right: return (0, 0);
                case viewType.FrontRight: return (-45, 0);
                case viewType.FrontLeft: return (-135, 0);
                case viewType.RightRear: return (45, 0);
                case viewType.RearLeft: return (135, 0);
                case viewType.FrontTop: return (-90, 45);
                case viewType.RightTop: return (0, 45);
                case viewType.RearTop: return (90, 45);
                case viewType.LeftTop: return (180, 45);
                case viewType.TopFrontLeft: case viewType.IsoTopLeft: return (-135, 35.264);
                case viewType.TopRearRight: return (45, 35.264);
                case viewType.TopRearLeft: return (135, 35.264);
                case viewType.Dimetric: return (-60, 20.705);
                case viewType.Trimetric: return (-70, 25);
                default: return (-45, 35.264);
            }
        }

        /// <summary>In a select mode a left click picks the visible entity whose screen box holds the mouse; with Ctrl it is added, else it replaces the selection.</summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Handled || e.ChangedButton != MouseButton.Left || ActionMode == actionType.None || ActionMode == actionType.Rotate
                || ActionMode == actionType.Pan || ActionMode == actionType.Zoom || ActionMode == actionType.ZoomWindow)
                return;
            System.Windows.Point m = GetMousePosition(e);
            double x = m.X, y = ActualHeight - m.Y, r = PickBoxSize;
            Entity hit = null;
            foreach (Entity entity in Entities.Where(en => en.Visible && en.Selectable && (Layers[en.LayerName]?.Visible ?? true)))
            {
                entity.Regen();
                if (entity.BoxMin == null)
                    continue;
                Point3D[] corners = new[] { entity.BoxMin, entity.BoxMax }.SelectMany(a => new[] { entity.BoxMin, entity.BoxMax }
                    .SelectMany(b => new[] { entity.BoxMin, entity.BoxMax }.Select(c => WorldToScreen(a.X, b.Y, c.Z)))).ToArray();
                if (x >= corners.Min(p => p.X) - r && x <= corners.Max(p => p.X) + r && y >= corners.Min(p => p.Y) - r && y <= corners.Max(p => p.Y) + r)
                    hit = entity;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
                SetSelection(Entities.Where(en => en.Selected && en != hit).ToList(), false);
            if (hit != null)
                SetSelection(new[] { hit }, true);
        }

        /// <summary>Selects or unselects entities and raises SelectionChanged with what changed.</summary>
        private void SetSelection(IEnumerable<Entity> picked, bool selected)
        {
            List<SelectedItem> changed = new List<SelectedItem>();
            foreach (Entity e in picked)
            {
                if (e.Selected == selected)
                    continue;
                e.Selected = selected;
                SelectedItem item = selection.FirstOrDefault(s => ReferenceEquals(s.Item, e)) ?? new SelectedItem(e);
                if (selected)
                    selection.Add(item);
                else
                    selection.Remove(item);
                changed.Add(item);
            }
            if (changed.Count > 0)
                SelectionChanged?.Invoke(this, selected
                    ? new SelectionChangedEventArgs(changed, new List<SelectedItem>())
                    : new SelectionChangedEventArgs(new List<SelectedItem>(), changed));
        }

        /// <summary>A picture of the viewport; nothing is drawn here, so it holds the background only.</summary>
        public System.Drawing.Bitmap RenderToBitmap(double scale, double lineWeightFactor = 0.01, bool transparentBackground = false, bool antialiasing = true)
        {
            int w = Math.Max(1, (int)(ActualWidth * scale)), h = Math.Max(1, (int)(ActualHeight * scale));
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(w, h);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
                g.Clear(transparentBackground ? System.Drawing.Color.Transparent : RenderContextUtility.ConvertColor(ActiveViewport.Background.TopColor));
            return bitmap;
        }

        public void CopyToClipboardRaster(float scale = 1, double lineWeightFactor = 0.01)
        {
            using (System.Drawing.Bitmap bitmap = RenderToBitmap(scale, lineWeightFactor))
                System.Windows.Forms.Clipboard.SetImage(bitmap);
        }

        public void SetFocus(object element) => Focus();

        /// <summary>The mouse position relative to the viewport.</summary>
        public System.Windows.Point GetMousePosition(MouseEventArgs e) => e.GetPosition(this);

        public virtual void PaintBackBuffer() { }

        public virtual void SwapBuffers() { }

        protected virtual void DrawOverlay(DrawSceneParams data) { }

        public void DrawText(int x, int y, string text, System.Drawing.Font font, System.Drawing.Color color, System.Drawing.ContentAlignment alignment) { }
    }

    /// <summary>The viewport control the program places.</summary>
    public class Design : Workspace
    {
    }
}
