/*
 * Forwards host callbacks to one DrawController, which the constructor creates. The application,
 * 3D scene and current model pass straight through to the controller; models of any other
 * ModelType are ignored. Once the application has started, the same controller is handed to every
 * plugin that supports IObdanixDrawObserver. Metal export makes the given model current, rebuilds
 * the scene and writes STL only when the file extension matches a stored value.
 */
using Obdanix.Engine3D;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw.Descriptors;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Draw
{
    public class Draw : IObdanixPlugin,IObdanixStartApplicationObserver, IObdanixEngine3DObserver, IObdanixModelObserver, IObdanixOverlayDrawable, IObdanixMetalExporter
    {
        private IObdanixApplication m_Application;
        private DrawController m_DrawController;

        public Draw()
        {
            // Created here so that every later callback, including ApplicationStarted, finds a
            // controller to pass on.
            m_DrawController = new DrawController();
        }

        public string Title
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return TokenizerProcessDescriptor.HiddenString(224);
            }
        }

        public string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return TokenizerProcessDescriptor.HiddenString(228);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
            m_DrawController.SetApplication(application);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplicationStarted()
        {
            // Every plugin implementing IObdanixDrawObserver gets the shared controller once the
            // application has started, so this plugin's controller must already exist by then.
            foreach (object plugin in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixDrawObserver>())
            {
                ((IObdanixDrawObserver)plugin).SetDrawController(m_DrawController);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetEngine3DScene(object aScene)
        {
            m_DrawController.SetMainScene(aScene);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ModelChanged(Model aModel, ModelType aModelType, bool aLoading = false)
        {
            // Only the current model is drawn, so model changes of any other type are ignored.
            if (aModelType == ModelType.CurrentModel)
            {
                m_DrawController.SetModel(aModel, aModelType);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawOverlay(object aScene)
        {
            m_DrawController.DrawOverlay(aScene);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExportMetal(Model aModel, string aExportFilename, List<string> aExportOptions)
        {
                // Replaces the controller's model with aModel before rebuilding, so the export
                // shows aModel even if another model was on screen.
                m_DrawController.SetModel(aModel, ModelType.CurrentModel);
                m_DrawController.UpdateScene();

            // Path.GetExtension keeps the leading dot, and ToLower makes the test ignore case:
            // "Line.ABC" gives ".abc".
            if (Path.GetExtension(aExportFilename).ToLower() == TokenizerProcessDescriptor.HiddenString(232))
            {
                    // The true argument always selects STL text output for this export.
                    m_DrawController.ExportSTL(aExportFilename, true);
            }
        }
    }
}
