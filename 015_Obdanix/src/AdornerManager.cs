/*
 * Places adorners on UI elements and keeps a list of them per element, so they can be taken off
 * again per element or all at once. Adding is queued on the application dispatcher with
 * InvokeAsync, while removal and clearing run on it synchronously. Every access to the shared
 * dictionary therefore happens on the dispatcher thread. A removal called on that thread right
 * after an add runs before the queued add does.
 */
using System.Collections.Generic;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Timers;


public class AdornerManager
{
    private readonly Dictionary<UIElement, List<Adorner>> m_AdornersByTarget = new Dictionary<UIElement, List<Adorner>>();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void AddAdornerDeferred(UIElement target, System.Func<Adorner> createAdorner)
    {
        Application.Current.Dispatcher.InvokeAsync(() =>
        {
            // The factory runs on the dispatcher thread; when the target has no adorner layer, the
            // new adorner is dropped and nothing is recorded.
            Adorner adorner = createAdorner();
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(target);
            if (layer == null) return;

            layer.Add(adorner);

            if (!m_AdornersByTarget.ContainsKey(target))
                m_AdornersByTarget[target] = new List<Adorner>();
            m_AdornersByTarget[target].Add(adorner);
        });
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void RemoveAdorners(UIElement target)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            if (!m_AdornersByTarget.TryGetValue(target, out var list)) return;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(target);
            if (layer == null) return;

            foreach (var adorner in list)
                layer.Remove(adorner);

            m_AdornersByTarget.Remove(target);
        });
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void ClearAll()
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            foreach (var pair in m_AdornersByTarget)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(pair.Key);
                if (layer == null) continue;

                foreach (var adorner in pair.Value)
                    layer.Remove(adorner);
            }

            m_AdornersByTarget.Clear();
        });
    }
}
