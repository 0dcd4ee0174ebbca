/*
 * Removes a set of elements from the model as an undoable command. Initialize stores each element
 * under its current index in the model's element list, then queues child commands for bend and
 * valve support nodes, nodes left with no element, loads, SIFs, affected tees and beam
 * connectivity. Redo calls base.Redo before removing the elements, and Undo puts them back before
 * calling base.Undo. If an element is attached to a local restraint on an end node that other
 * elements still use, a message is shown and the element list is emptied, so no element is
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Obdanix.MetaPiping.Core
{
  public class RemoveElementCommand : BaseCommand
  {
    /// <summary>
    /// Keys are the elements' indices in the model's element list, kept in ascending order; passing
    /// the same element twice throws because its index repeats.
    /// </summary>
    public SortedList<int, Element> sortedElements;


    public RemoveElementCommand(Model aConceptionModel, List<object> aList) : base(aConceptionModel)
    {
      Obdanix.Resolver.SingletonInterpreter.Initialize();
      var elements = new List<Element> { };

      // Objects that are not elements are skipped.
      foreach (object o in aList)
      {
        if (o is Element)
        {
          elements.Add((Element)o);
        }
      }

      this.Initialize(elements, true);
    }


    public RemoveElementCommand(Model aConceptionModel, List<Element> aElementList, bool aRemoveIsolatedNodes = true) : base(aConceptionModel)
    {
      Obdanix.Resolver.SingletonInterpreter.Initialize();
      this.Initialize(aElementList, aRemoveIsolatedNodes);
    }


    public override void Redo()
    {
      base.Redo();

      // Removal goes from the highest index down so that earlier indices stay valid; with indices
      // 2 and 5, element 5 goes first and element 2 still sits at index 2.
      for (int index = sortedElements.Count - 1; index >= 0; index--)
      {
        ModelHelper.RemoveElementFromModel(conceptionModel, sortedElements.Values[index], sortedElements.Keys[index]);
      }
    }


    public override void Undo()
    {
      // Reinsertion goes from the lowest index up, so inserting 2 and then 5 puts each element
      // back at its old position.
      for (int index = 0; index < sortedElements.Count; index++)
      {
        ModelHelper.AddElementToModel(conceptionModel, sortedElements.Values[index], sortedElements.Keys[index]);
      }

      base.Undo();
    }


    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Initialize(List<Element> elementList, bool removeIsolatedNodes = true)
    {
      if (Obdanix.Wrappers.AnnotationInterpreter.PrepareIssuer(176))
      {
        return;
      }

      sortedElements = new SortedList<int, Element>();
      var allNodes = new HashSet<Node> { };
      var bendSupports = new List<Node> { };

      foreach (Element element in elementList)
      {
        sortedElements.Add(conceptionModel.Elements.IndexOf(element), element);
        allNodes.Add(element.Node1);
        allNodes.Add(element.Node2);
        var bend = element as Bend;

        if (bend != null)
        {
          bendSupports.Add(bend.Node3);
        }
        else
        {
          var valve = element as Valve;

          if (valve != null)
          {
            if (valve.PB != null)
            {
              bendSupports.Add(valve.PB);
            }

            if (valve.PC != null)
            {
              bendSupports.Add(valve.PC);
            }
          }
        }
      }

      var excludeChildren = new List<Node> { };
      int rep;

      foreach (Node node in allNodes)
      {
        // rep ends up as the number of elements on the node that stay in the model; a node with
        // three elements, all three removed, gives 0 and is collected as isolated.
        rep = node.Elements.Count;

        foreach (Element nodeElement in node.Elements)
        {
          if (sortedElements.Values.Contains(nodeElement))
          {
            rep = rep - 1;
          }
        }

        if (rep == 0)
        {
          excludeChildren.Add(node);
        }
      }

      foreach (Element element in elementList)
      {
        // Restraints on nodes that become isolated do not block removal; only nodes that keep
        // other elements are checked.
        if (((!excludeChildren.Contains(element.Node1) && ModelHelper.IsElementAttachedToLocalRestraintOnNode(conceptionModel, element, element.Node1)) 
          || (!excludeChildren.Contains(element.Node2) && ModelHelper.IsElementAttachedToLocalRestraintOnNode(conceptionModel, element, element.Node2))))
        {
          MessageBox.Show(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(20));
          sortedElements.Clear();
          return;
        }
      }

      this.AddChild(new RemoveEmptyNodeCommand(conceptionModel, bendSupports));

      if (excludeChildren.Count > 0 & removeIsolatedNodes)
      {
        this.AddChild(new RemoveEmptyNodeCommand(conceptionModel, excludeChildren));
      }

      this.AddChild(new RemoveElementLoadCommand(conceptionModel, elementList));
      this.AddChild(new RemoveSifsCommand(conceptionModel, elementList, excludeChildren));
      var eliminateNodes = new List<Tee> { };
      // A tee is collected when its run or branch element is among those removed.
      foreach (Node node in allNodes)
      {
        Tee tee;
        if (conceptionModel.Tees.TryGetValue(node, out tee))
        {
          if (sortedElements.Values.Contains(tee.Run1) || sortedElements.Values.Contains(tee.Run2) || sortedElements.Values.Contains(tee.Branch))
          {
            eliminateNodes.Add(tee);
          }
        }
      }

      if (eliminateNodes.Count > 0)
      {
        this.AddChild(new RemoveTeesCommand(conceptionModel, eliminateNodes));
      }

      this.AddChild(new RemoveBeamConnectivityCommand(conceptionModel, elementList));
    }
  }
}
