/*
 * Rebuilds the Eyeshot scene from the current piping model and any linked or distant study models,
 * then notifies plugins that the scene changed. UpdateScene returns early when either the model or
 * the scene is missing. Otherwise it sets the up axis, clears the scene and the ModelHelper maps,
 * registers the named materials, gives unlayered elements and restraints layer 0, and calls
 * DrawAllModels. It then copies layer visibility and refreshes the view. DrawAllModels builds one
 * scene layer per model layer and per study, then draws each model through DrawModel with the
 * shared Transparency field set beforehand. The superposedElements and innerElements lists are
 * cached in fields across calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using Obdanix.SDK;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Material = devDept.Graphics.Material;
using Obdanix.MetaPiping.Core;
using Vector3D = System.Windows.Media.Media3D.Vector3D;
using Layer = Obdanix.MetaPiping.Core.Layer;
using Model = Obdanix.MetaPiping.Core.Model;
using Element = Obdanix.MetaPiping.Core.Element;
using Obdanix.MetaPiping.Draw.Descriptors;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateScene()
        {
            // Neither guard clears anything, so the previous scene stays on screen when the model
            // or scene is absent.
            if (model == null)
            {
                return;
            }

            if (m_MainScene == null)
            {
                return;
            }

            // The up axis is set before the scene is cleared and rebuilt, because ApplyColorTextureToMesh
            // and DrawAllModels also choose their axes from ZVertical.
            if (model.ZVertical)
            {
                m_MainScene.OrientationMode = orientationType.UpAxisZ;
            }
            else
            {
                m_MainScene.OrientationMode = orientationType.UpAxisY;
            }

            // The entities and the ModelHelper name and entity maps are cleared together, so
            // nothing from the previous build remains when the scene is redrawn.
            m_MainScene.Clear();
            m_MainScene.Invalidate();
            ModelHelper.ClearEntityMap();
            ModelHelper.ClearElementUniqueNames();

            // Each material is registered under the name that HiddenString returns and is built
            // from a bitmap embedded in the assembly resources. A resource that is not found gives
            // a null bitmap rather than an exception.
            Bitmap baseBitmap = GetImageByName(TokenizerProcessDescriptor.HiddenString(120));
            Material baseMaterial = new Material(TokenizerProcessDescriptor.HiddenString(104), baseBitmap);
            baseMaterial.AlphaMapImage = GetImageByName(TokenizerProcessDescriptor.HiddenString(124));
            m_MainScene.Materials.Add(baseMaterial);

            Bitmap texturedBitmap = GetImageByName(TokenizerProcessDescriptor.HiddenString(128));
            Material texturedMaterial = new Material(TokenizerProcessDescriptor.HiddenString(132), texturedBitmap);
            texturedMaterial.TextureImage = GetImageByName(TokenizerProcessDescriptor.HiddenString(128));
            m_MainScene.Materials.Add(texturedMaterial);

            // This material uses a generated bitmap built from red and blue instead of an embedded
            // image.
            Bitmap bitmap = Get1DBitmapFrom2Colors(Color.Red, Color.Blue);
            Material material = new Material(TokenizerProcessDescriptor.HiddenString(136), bitmap);
            m_MainScene.Materials.Add(material);

            Bitmap firstBitmap = GetImageByName(TokenizerProcessDescriptor.HiddenString(140));
            Material firstMaterial = new Material(TokenizerProcessDescriptor.HiddenString(144), firstBitmap);
            m_MainScene.Materials.Add(firstMaterial);

            Bitmap secondBitmap = GetImageByName(TokenizerProcessDescriptor.HiddenString(148));
            Material secondMaterial = new Material(TokenizerProcessDescriptor.HiddenString(152), secondBitmap);
            m_MainScene.Materials.Add(secondMaterial);

            // The pattern and alpha-map bitmaps are kept in fields so that the three restraint
            // materials below can share them. The H-plus and H-minus variants reuse firstBitmap
            // and secondBitmap with the same alpha map.
            m_PatternBitmap = GetImageByName(TokenizerProcessDescriptor.HiddenString(156));
            Material RestraintMaterial = new Material(TokenizerProcessDescriptor.HiddenString(160), m_PatternBitmap);
            m_MainScene.Materials.Add(RestraintMaterial);

            m_AlphaMapBitmap = GetImageByName(TokenizerProcessDescriptor.HiddenString(164));

            Material RestraintHplusMaterial = new Material(TokenizerProcessDescriptor.HiddenString(168), firstBitmap);
            RestraintHplusMaterial.AlphaMapImage = m_AlphaMapBitmap;
            m_MainScene.Materials.Add(RestraintHplusMaterial);

            Material RestraintHminusMaterial = new Material(TokenizerProcessDescriptor.HiddenString(172), secondBitmap);
            RestraintHminusMaterial.AlphaMapImage = m_AlphaMapBitmap;
            m_MainScene.Materials.Add(RestraintHminusMaterial);

            Material RestraintAlphaMaterial = new Material(TokenizerProcessDescriptor.HiddenString(176), m_PatternBitmap);
            RestraintAlphaMaterial.AlphaMapImage = m_AlphaMapBitmap;
            m_MainScene.Materials.Add(RestraintAlphaMaterial);

            // Creating a layer when the list is empty guarantees that index 0 exists for the
            // default-layer assignment below.
            if (model.Layers.Count == 0)
            {
                model.Layers.Add(new Layer(TokenizerProcessDescriptor.HiddenString(76), true));
            }

            Layer defaultLayer = model.Layers[0];

            // Every element and restraint must have a layer before DrawAllModels draws them.
            // Those without one fall back to layer 0.
            foreach (Element curElt in model.Elements)
            {
                //setting the default layer
                if (curElt.Layer == null)
                {
                    curElt.Layer = defaultLayer;
                }
            }

            foreach (var restraint in model.Restraints)
            {
                if (restraint.Layer == null)
                {
                    restraint.Layer = defaultLayer;
                }
            }

            DrawAllModels();

            // With no elements and no linked models the scene would have no extent. A diagonal
            // line from (-5,-5,-5) to (5,5,5) gives it a 10-unit cube to frame, and node names and
            // points are switched on.
            if (model.Elements.Count == 0 && ModelHelper.linkedModels.datas.Count == 0)
            {
                Line inflate = new Line(-5, -5, -5, 5, 5, 5);
                m_MainScene.Entities.Add(inflate, Color.Empty);

                SetShowNodeName(1);
                SetShowNodePoint(true);
            }

            // Focus and the action mode are reset, so the rebuilt scene starts without an
            // interaction in progress.
            m_MainScene.SetFocus(null);
            m_MainScene.ActionMode = actionType.None;

            // Visibility is copied only after DrawAllModels has created the scene layers. A
            // model layer without a matching scene layer is skipped.
            foreach (Layer layerModel in model.Layers)
            {
                m_MainScene.Layers.TryGetValue(layerModel.Name, out devDept.Eyeshot.Layer drawableLayer);
                if (null == drawableLayer)
                {
                    continue;
                }
                drawableLayer.Visible = layerModel.Visible;
            }
            // Both calls run after every entity has been added and visibility has been applied, so
            // the bounding box covers the final content.
            m_MainScene.Invalidate();
            m_MainScene.UpdateBoundingBox();

            // The application must implement IObdanixPluginRegistry. Otherwise the as-cast yields
            // null and enumerating it throws a NullReferenceException.
            foreach (var observer in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixUpdateSceneObserver>())
                ((IObdanixUpdateSceneObserver)observer).SceneUpdated();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Bitmap GetImageByName(string imageName)
        {
            // The resource base name is built from the running assembly's name. For an assembly
            // named X it becomes "X.Properties.Resources". A new ResourceManager is created on
            // every call.
            var assembly = Assembly.GetExecutingAssembly();
            var assemblyName = assembly.GetName().Name;

            ResourceManager rm = new ResourceManager(assemblyName + ".Properties.Resources", assembly);
            // GetObject returns null for an unknown name, and casting null to Bitmap keeps it
            // null. A resource that exists but is not a Bitmap throws InvalidCastException.
            return (Bitmap)rm.GetObject(imageName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyColorTextureToMesh(Model model, Element element, devDept.Geometry.Vector3D AxisDirectionNormal, devDept.Geometry.Vector3D XDirectionNormal, Mesh mesh, Color color)
        {
            // A colour that is not fully opaque gets no texture. The mesh takes the plain colour
            // and is coloured by entity, so the alpha is not lost in a bitmap material.
            if (color.A < 255)
            {
                mesh.Color = color;
                mesh.ColorMethod = colorMethodType.byEntity;
                return;
            }

            // AddBitmapToScene returns the name of the material that ApplyMaterial uses below.
            Bitmap DirectionImage = Get1DBitmapFrom1Color(color);
            string materialName = AddBitmapToScene(element, DirectionImage);

            double XRotateAngle = 0, YRotateAngle = 0;
            // The two angles come from the element direction DL. They set how the mesh is turned
            // so that the flat texture projection lines up with the element.
            Obdanix.Helper.Geometry.GetXDirToVectorAngles(element.DL, model.ZVertical, out XRotateAngle, out YRotateAngle);

            // Each branch rotates the mesh, applies flat mapping in that rotated frame, and then
            // undoes the rotations in reverse order. Every undo repeats the same angle about the
            // opposite axis. With ZVertical, DrawAllModels passes AxisZ and AxisMinusZ, so the
            // last rotation cancels the first. If YRotateAngle is π/2, the middle rotation is
            // zero.
            if (model.ZVertical)
            {
                mesh.Rotate(-XRotateAngle, AxisDirectionNormal);
                mesh.Rotate((Math.PI / 2) - YRotateAngle, devDept.Geometry.Vector3D.AxisY);
                mesh.ApplyMaterial(materialName, textureMappingType.Flat, 1, 1);
                mesh.Rotate((Math.PI / 2) - YRotateAngle, devDept.Geometry.Vector3D.AxisMinusY);
                mesh.Rotate(-XRotateAngle, XDirectionNormal);
            }
            else
            {
                mesh.Rotate((Math.PI / 2) - XRotateAngle, AxisDirectionNormal);
                mesh.Rotate(-YRotateAngle, devDept.Geometry.Vector3D.AxisX);
                mesh.ApplyMaterial(materialName, textureMappingType.Flat, 1, 1);
                mesh.Rotate(-YRotateAngle, devDept.Geometry.Vector3D.AxisMinusX);
                mesh.Rotate((Math.PI / 2) - XRotateAngle, XDirectionNormal);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyElementLineColor(Element element, TexturedLine line, Color color)
        {
            line.SetColors(Color.Black);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineAllColorsAndTextures()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawAllModels()
        {
            devDept.Geometry.Vector3D axisDirectionNormal, xDirectionNormal;

            IObdanixSettingsController settingsController;

            axisDirectionNormal = model.ZVertical ? devDept.Geometry.Vector3D.AxisZ : devDept.Geometry.Vector3D.AxisY;
            xDirectionNormal = model.ZVertical ? devDept.Geometry.Vector3D.AxisMinusZ : devDept.Geometry.Vector3D.AxisMinusY;

            // Scene layers are rebuilt in model order, so scene layer 0 matches the defaultLayer
            // that UpdateScene assigned.
            m_MainScene.Layers.Clear();

            for (int layerIndex = 0; layerIndex < model.Layers.Count; layerIndex++)
            {
                Layer layer = model.Layers[layerIndex];
                m_MainScene.Layers.Add(layer.Name);
            }

            // Each linked study gets a layer named after its StudyName, and that layer follows
            // showStudyLinks. The layer is created even when the linked model is null and is
            // skipped later.
            for (int datasIndex = 0; datasIndex < ModelHelper.linkedModels.datas.Count; datasIndex++)
            {
                m_MainScene.Layers.Add(ModelHelper.linkedModels.datas[datasIndex].study.StudyName);

                m_MainScene.Layers.TryGetValue(ModelHelper.linkedModels.datas[datasIndex].study.StudyName, out devDept.Eyeshot.Layer studyLayer);
                if (null != studyLayer)
                {
                    studyLayer.Visible = showStudyLinks;
                }
            }

            for (int distantStructuresIndex = 0; distantStructuresIndex < ModelHelper.distantStructures.datas.Count; distantStructuresIndex++)
            {
                m_MainScene.Layers.Add(ModelHelper.distantStructures.datas[distantStructuresIndex].study.StudyName);
                m_MainScene.Layers.TryGetValue(ModelHelper.distantStructures.datas[distantStructuresIndex].study.StudyName, out devDept.Eyeshot.Layer studyLayer);
                if (null != studyLayer)
                {
                    studyLayer.Visible = showStudyLinks;
                }
            }

            // Detection runs only when it is enabled and the cached list is empty. A non-empty
            // list from an earlier call is reused. Disabling detection resets both lists.
            if (checkSuperposition != SuperpositionMode.disabled && superposedElements.Count == 0)
            {
                superposedElements = SuperpositionHelper.DetectMasquingElements(model.Elements, out innerElements);
            }
            else if (checkSuperposition == SuperpositionMode.disabled)
            {
                superposedElements = new List<Element>();
                innerElements = new List<Element>();
            }

            // The Transparency value set before each DrawModel call is the one used for that
            // model. The main model is drawn opaque at 255, and links and distant structures are
            // drawn with their own values.
            Transparency = 255;

            DrawModel(model, axisDirectionNormal, xDirectionNormal, "");
            // Link and distant transparency default to 50. When settings are available, a setting
            // value of 1 gives 50 and any other value gives 255. A null value converts to 0, so it
            // also gives 255.
            LinkTransparency = 50;

            DistantTransparency = 50;
            settingsController = m_Application.GetSettingsController();

            if (settingsController != null)
            {
                LinkTransparency = (System.Convert.ToInt32(settingsController.GetSettingValue(TokenizerProcessDescriptor.HiddenString(48), TokenizerProcessDescriptor.HiddenString(60))) == 1) ? 50 : 255;
                DistantTransparency = (System.Convert.ToInt32(settingsController.GetSettingValue(TokenizerProcessDescriptor.HiddenString(48), TokenizerProcessDescriptor.HiddenString(64))) == 1) ? 50 : 255;
            }

            // One Transparency value covers every linked model in this loop. Models that are null
            // are skipped.
            Transparency = LinkTransparency;
            for (int datasIndex = 0; datasIndex < ModelHelper.linkedModels.datas.Count; datasIndex++)
            {
                Model linkedModel = ModelHelper.linkedModels.datas[datasIndex].model;
                if (linkedModel == null)
                {
                    continue;
                }

                DrawModel(linkedModel, axisDirectionNormal, xDirectionNormal, ModelHelper.linkedModels.datas[datasIndex].study.StudyName);
            }

            // For MetaPiping models, distant structures are not drawn, although their layers were
            // already created above.
            if (m_ModelType == ModelType.MetaPiping)
            {
                return;
            }

            Transparency = DistantTransparency;
            for (int distantStructuresIndex = 0; distantStructuresIndex < ModelHelper.distantStructures.datas.Count; distantStructuresIndex++)
            {
                Model distantModel = ModelHelper.distantStructures.datas[distantStructuresIndex].model;
                if (distantModel == null)
                {
                    continue;
                }
                DrawModel(distantModel, axisDirectionNormal, xDirectionNormal, ModelHelper.distantStructures.datas[distantStructuresIndex].study.StudyName);
            }
        }
    }
}
