/*
 * Plugin that owns one SelectionController and wires it into the host. The application, 3D scene
 * and draw controller that the host supplies are each passed straight on to that controller. Once
 * the application has started, every registered plugin implementing IObdanixSelectionObserver
 * receives this same controller instance, so they all share one selection state. SetApplication
 * must run before ApplicationStarted, because ApplicationStarted reads the stored application.
 */
using System.Collections.Generic;
using Obdanix.SDK;
using Obdanix.Engine3D;
using devDept.Eyeshot;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Core;
using devDept.Geometry;
using System.Windows;
using devDept.Eyeshot.Entities;
using Obdanix.Helper;
using devDept.Serialization;
using System.Windows.Controls;
using Obdanix.MetaPiping.Selection.Filters;

namespace Obdanix.MetaPiping.Selection
{
    public class Selection : IObdanixPlugin, IObdanixTranslatable, IObdanixStartApplicationObserver, IObdanixEngine3DObserver, IObdanixDrawObserver
    {
        private IObdanixApplication _application;
        private SelectionController _selectionController;

        public Selection()
        {
            // Created in the constructor so the host setters below always have a controller to
            // forward to, whatever order they arrive in.
            _selectionController = new SelectionController();
        }

        public string Title
        {
            get
            {
                return QueueStruct.HiddenString(32);
            }
        }

        public string Description
        {
            get
            {
                return QueueStruct.HiddenString(36);
            }
        }

        public void SetApplication(IObdanixApplication application)
        {
            this._application = application;
            _selectionController.SetApplication(application);
        }

        public void ApplicationStarted()
        {
            // The `as` cast yields null if the application does not also implement
            // IObdanixPluginRegistry, and the call on it would then throw.
            IEnumerable<object> observers = (_application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSelectionObserver>();

            foreach (IObdanixSelectionObserver observer in observers)
            {
                observer.SetSelectionController(_selectionController);
            }
        }

        public void SetEngine3DScene(object aScene)
        {
            _selectionController.SetMainScene(aScene);
        }

        public void TranslateAll()
        {
        }

        public void SetDrawController(DrawController aDrawController)
        {
            _selectionController.SetDrawController(aDrawController);
        }

        internal static bool RemoveThread() { return true; }

        internal static bool CalculateThread() { return false; }
    }
}
