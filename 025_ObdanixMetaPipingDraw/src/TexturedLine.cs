/*
 * Draws a polyline with a 1D texture running along its length. Each segment gets texture
 * coordinates from its place in the vertex list, so a one- or two-color texture, or one passed to
 * SetTexture, stretches over the whole path. Compile builds the texture from the colors unless
 * SetTexture supplied one. SetShader turns on 1D texturing without lighting and saves the previous
 * flag, which Render restores after binding and closing the texture. Draw and DrawSelected share
 * one segment loop.
 */
using System.Collections.Generic;
using System.Linq;

using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System.Drawing;
using devDept.Eyeshot;
using System;

namespace Obdanix.MetaPiping.Draw
{
    public class TexturedLine : LinearPath
    {
        private Point2D _textureRange;
        private TextureBase _texture;
        private bool _customTexture;
        private System.Drawing.Color[] _colors;
        private List<Point2D> _textureCoords;
        private Vector3D _startOffset;
        private Vector3D _endOffset;
        /// <summary>
        /// With both offsets set, this scales the offsets added to each segment's ends, so 0 leaves
        /// the vertices in place. Without them, it scales the vertex coordinates themselves.
        /// </summary>
        public double AnimationFactor;
        private float _thickness;
        private bool _previousTexture1D;

        public float Thickness
        {
            get => _thickness;
            set => _thickness = value;
        }

        public TexturedLine(double x1, double y1, double z1, double x2, double y2, double z2)
            : base(new Point3D(x1, y1, z1), new Point3D(x2, y2, z2))
        {
            Init();
        }

        public TexturedLine(Line aLine, IList<Point3D> aPoints)
            : base(aPoints)
        {
            Init();
        }

        /// <summary>
        /// The offsets take effect only when both are non-null. Otherwise DrawLines scales the
        /// points instead.
        /// </summary>
        public TexturedLine(Line aLine, Vector3D aStartOffset, Vector3D aEndOffset)
            : base(aLine.StartPoint, aLine.EndPoint)
        {
            Init();
            _startOffset = aStartOffset;
            _endOffset = aEndOffset;
        }

        /// <summary>
        /// No colors and no texture means CreateTexture yields a null texture until SetColors is
        /// called.
        /// </summary>
        private void Init()
        {

            Thickness = 1;
            _textureRange = new Point2D(0, 1);



            AnimationFactor = 1f;
            _customTexture = false;





            _texture = null;
            _endOffset = null;
            _colors = new System.Drawing.Color[0];
            _startOffset = null;

        }

        public void SetColors(System.Drawing.Color aColor)
        {
            this._colors = new System.Drawing.Color[1] { aColor };
        }

        public void SetColors(System.Drawing.Color aColor1, System.Drawing.Color aColor2)
        {
            this._colors = new System.Drawing.Color[2] { aColor1, aColor2 };
        }

        /// <summary>
        /// Marks the texture as custom so Compile keeps it instead of rebuilding it from the
        /// colors. Dispose releases it with the entity.
        /// </summary>
        public void SetTexture(TextureBase aTexture)
        {
            this._texture = aTexture;
            this._customTexture = true;
        }


        /// <summary>
        /// Disposes any earlier texture before building a new one. One color gives a flat texture,
        /// two give a linearly filtered gradient, and none leaves the texture null.
        /// </summary>
        private void CreateTexture(RenderContextBase e)
        {
            if (this._texture != null)
            {
                this._texture.Dispose();
                this._texture = null;
            }

            if (this._colors.Count() > 0)
            {
                this._texture = e.CreateTexture1D(_colors, textureFilteringFunctionType.Linear,
                    textureFilteringFunctionType.Linear, true, false);
            }
            else
            {
                this._texture = null;
            }

        }

        public override void Dispose()
        {
            if (this._texture != null)
                this._texture.Dispose();
            base.Dispose();
        }

        public override void Compile(CompileParams data)
        {
            if (!_customTexture)
            {
                CreateTexture(data.RenderContext);
            }
            base.Compile(data);
        }


        /// <summary>
        /// The buffered-line calls before and after the loop wrap this entity's segments. The line
        /// size is set only when thicker than 1. With fewer than two vertices the loop does not
        /// run.
        /// </summary>
        private void DrawLines(RenderContextBase e)
        {
            e.EndDrawBufferedLines();
            if (this.Thickness > 1)
            {
                e.SetLineSize(this.Thickness, true, false);
            }
            var i = this.Vertices.Length - 1;
            for (int j = 0; j < i; j++)
            {
                Point3D p1 = this.Vertices[j];
                Point3D p2 = this.Vertices[j + 1];

                double x = 0;
                double y = 1;
                // The coordinates split 0..1 evenly by segment. For three vertices, i is 2, so
                // segment 0 maps 0 to 0.5 and segment 1 maps 0.5 to 1.
                x = j / ((double)i);
                y = (j + 1) / ((double)i);

                // The start offset moves each segment's first point and the end offset its second
                // point.
                if (this._startOffset != null && this._endOffset != null)
                {
                    p1 = p1 + (this._startOffset * AnimationFactor);
                    p2 = p2 + (this._endOffset * AnimationFactor);
                }
                else
                {
                    p1 = p1 * AnimationFactor;
                    p2 = p2 * AnimationFactor;
                }
                e.DrawLine(p1, p2, new Point2D(x, y));
            }
            e.EndDrawBufferedLines();
        }

        protected override void Draw(DrawParams data)
        {
            DrawLines(data.RenderContext);
        }


        /// <summary>
        /// Skipped for selected drawing, so selection keeps the normal shader state.
        /// </summary>
        protected override void SetShader(DrawParams data)
        {
            if (data.ShaderParams != null && !data.Selected)
            {
                _previousTexture1D = data.ShaderParams.Texture1D;
                data.ShaderParams.Texture1D = true;
                data.ShaderParams.Lighting = false;
            }

            base.SetShader(data);
        }

        /// <summary>
        /// Binds the texture around the base render and restores the Texture1D flag saved in
        /// SetShader, which must have run first for the restore to be correct.
        /// </summary>
        protected override void Render(RenderParams data)
        {
            if (data.ShaderParams != null && !data.Selected)
            {
                data.RenderContext.SetShader(shaderType.DepthPeeling, null, false);
                data.RenderContext.SetTexture(_texture);
            }

            base.Render(data);

            if (data.ShaderParams != null && !data.Selected)
            {
                data.RenderContext.CloseTexture(false);
                data.ShaderParams.Texture1D = _previousTexture1D;
            }
        }

        protected override void DrawSelected(DrawParams data)
        {
            DrawLines(data.RenderContext);
        }
    }
}
