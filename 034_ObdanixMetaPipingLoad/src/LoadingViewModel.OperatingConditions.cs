/*
 * Builds the loading page's grid of operating conditions or content densities for the current
 * static case, and colors the matching elements in the drawing. Elements are grouped into LoadRow
 * objects by equivalent load, optionally after a row for the case default. Each row is named from
 * its first and last element's nodes, sorted by a value column, and given a color from its
 * position between the smallest and largest value. ShowSelectedOper stores the selection's shared
 * load and line in m_SharedLoad and _SharedLoadLine, which CreateOper reads afterwards. Changes to
 * the model go through GenericLoadCommand objects passed to commandController.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using Obdanix.MetaPiping.Load.Workers;


namespace Obdanix.MetaPiping.Load
{
	public partial class LoadingViewModel
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ShowSelectedOper()
		{
			// When ViewWrapper returns false, the page title is formatted with the number of
			// currently selected objects.
			if (!( ViewWrapper() ))
			{
				operPage.SetTitleDescription( string.Format( 
 Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 1060 ), 
 ( (List<object>)_SelectionController.selectedList ).Count ) );
			}
			
			// The selection is cast to Element and matched against the current case's operating
			// conditions, with the case default also passed in. The out parameter stores the
			// shared line in _SharedLoadLine, which CreateOper later copies onto a new condition.
			m_SharedLoad = FindSharedLoad<Element, OperatingCondition>(System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<Element>((System.Collections.IEnumerable)(List<object>)_SelectionController.selectedList)), model.StaticCases[currentCase].OperatingConditions, out _SharedLoadLine, model.StaticCases[currentCase].DefaultOperatingCondition);
			
			operPage.SetOper((OperatingCondition)m_SharedLoad);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateLoadingPageOper()
		{
			StaticCase staticCase;
			// Returns before the grid is cleared, so the previous contents stay when this check
			// fails.
			if (!Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.DefineInterpreter( 504 ))
			{
				return;
			}
			// Each unit label is placed between the same two fixed strings and appended to a
			// column header.
			string temperatureUnit = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 488 ) + model.Units.GetUnitLabel(UNIT.Temperature) + Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 492 );
			string pressureUnit = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 488 ) + model.Units.GetUnitLabel(UNIT.Pressure) + Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 492 );
			_LoadingPage.ClearDataGrid();
			_LoadingPage.AddColoredColumn("", Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 1064 ), 50);
			_LoadingPage.AddColumn(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 1068 ), Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 992 ), 50, "");
			_LoadingPage.AddColumn(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 1072 ) +  
 temperatureUnit, Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 1000 ), 50, "");
			// The pressure column is added only when _CurrentModule is 0, but F2 is still computed
			// for every row further down.
			if (_CurrentModule == 0)
			{
				_LoadingPage.AddColumn(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 1076 ) +  
 pressureUnit, Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 1008 ), 50, "");
			}
			// Rebuilt on every call; FillOperGrid sorts and reads this field.
			m_OperGroups = new List<LoadRow<Element, OperatingCondition>>();

			staticCase = model.StaticCases[currentCase];
			// The default row is added first, gets a fixed name and no elements; the naming loop
			// below recognises it by that name and skips it, so m_Objects[0] is never read on an
			// empty row.
			if( staticCase.DefaultOperatingCondition != null ) {
				LoadRow<Element, OperatingCondition> defaultGroup = new LoadRow<Element, OperatingCondition>();
				defaultGroup.Name = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 1080 );
				defaultGroup.m_Value = staticCase.DefaultOperatingCondition;
				m_OperGroups.Add(defaultGroup);
			}

			// Elements without an operating condition are skipped. The rest join the first row
			// that HoldsSameLoad accepts, or start a new row. Example: A and B share a condition
			// and C has another, giving two rows, [A, B] and [C].
			foreach (Element element in model.Elements) {
				OperRowFinder closure = new OperRowFinder();
				closure.oper = staticCase.GetOperatingCondition(element);
				if( closure.oper == null ) continue;
				LoadRow<Element, OperatingCondition> group = m_OperGroups.Find(closure.HoldsSameLoad);
				if( group == null ) {
					group = new LoadRow<Element, OperatingCondition>();
					m_OperGroups.Add(group);
					group.m_Value = closure.oper;
				}
				group.m_Objects.Add(element);
			}
			// A row's name joins its first element's Node1 name and its last element's Node2 name;
			// element order follows model.Elements.
			foreach (LoadRow<Element, OperatingCondition> group in m_OperGroups) {
				if (group.Name != Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 1080 ))
				{
					group.Name = group.m_Objects[0].Node1.Name + Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 1052 ) + group.m_Objects.Last().Node2.Name;
				}
				
				// F1 holds temperature and F2 holds pressure, both converted from MKS into the
				// model's display units.
				group.F1 = model.Units.ConvertTemperatureFromMKS(group.m_Value.Temperature);
				group.F2 = model.Units.ConvertFromMKS(UNIT.Pressure, group.m_Value.Pressure);
			}
			// Mode 2 sorts and colors the rows by temperature (F1).
			FillOperGrid(2);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FillOperGrid(int mode)
		{
			if (!Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.DefineInterpreter( 508 ))
			{
				return;
			}
			// Stops before m_OperGroups[0] would be indexed on an empty list.
			if (m_OperGroups.Count == 0)
			{
				return;
			}
			m_ColorColumn = mode;
			double minimum;
			double maximum;
			// An ascending sort puts the minimum first and the maximum last; any mode other than 2
			// uses pressure (F2).
			if (mode == 2)
			{
				m_OperGroups.Sort(delegate(LoadRow<Element,OperatingCondition> left, LoadRow<Element,OperatingCondition> right) { return left.F1.CompareTo(right.F1); });
				minimum = m_OperGroups[0].F1;
				maximum = m_OperGroups.Last().F1;
			}
			else
			{
				m_OperGroups.Sort(delegate(LoadRow<Element,OperatingCondition> left, LoadRow<Element,OperatingCondition> right) { return left.F2.CompareTo(right.F2); });
				minimum = m_OperGroups[0].F2;
				maximum = m_OperGroups.Last().F2;
			}
			foreach (LoadRow<Element, OperatingCondition> group in m_OperGroups)
			{
				_LoadingPage.dataGrid.Items.Add(group);
				double value = mode == 2 ? group.F1 : group.F2;
				// The value is scaled to 0..1 between minimum and maximum, e.g. min 20, max 120,
				// value 70 gives 0.5. Equal bounds give 0, so nothing is divided by zero.
				double ratio = minimum == maximum ? 0 : (value - minimum) / (maximum - minimum);
				// The same ratio gives a WPF brush for the grid row and a System.Drawing color for
				// the scene elements.
				group.Brush = new System.Windows.Media.SolidColorBrush(WPFUtils._GetMapColor(ratio));
				System.Drawing.Color c = WPFUtils.GetMapColor(ratio);
				foreach (Element element in group.m_Objects)
				{
					bool workers = CancelWrapper();
					if  (!( ViewWrapper() ))
					{
						// Elements are queued with the row's color only when ViewWrapper returns
						// false.
						_DrawController.AddElementToColorList(element, c);
					}
					
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void CreateOper(OperatingCondition aOper)
		{
			// A command is issued only when no shared load exists or the new condition is not
			// equivalent to it. Re-applying an identical condition adds nothing to the command
			// history.
			if( m_SharedLoad == null || !aOper.IsEquivalent(m_SharedLoad) ) {
				aOper.Line = _SharedLoadLine;
				commandController.AddCommand(new GenericLoadCommand<Element, OperatingCondition>(model, System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<Element>((System.Collections.IEnumerable)(System.Collections.Generic.List<object>)_SelectionController.selectedList)), model.StaticCases[currentCase].OperatingConditions, aOper));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RemoveOper()
		{
			// Passing null as the load builds the command that clears the operating condition of
			// every selected element.
			commandController.AddCommand(new GenericLoadCommand<Element, OperatingCondition>(model, System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<Element>((System.Collections.IEnumerable)(System.Collections.Generic.List<object>)_SelectionController.selectedList)), model.StaticCases[currentCase].OperatingConditions, null));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ShowSelectedDensity()
		{
			if (!( ViewWrapper() ))
			{
				// Same title logic as the operating-condition page, applied to the density page.
				densityPage.SetTitleDescription( string.Format( 
 Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 1060 ), 
 ( (List<object>)_SelectionController.selectedList ).Count ) );
			}
			
			// Same as ShowSelectedOper but for content density; the result is cast to ContentDensity
			// for the density page.
			m_SharedLoad = FindSharedLoad<Element, ContentDensity>(System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<Element>((System.Collections.IEnumerable)(List<object>)_SelectionController.selectedList)), model.StaticCases[currentCase].ContentDensities, out _SharedLoadLine, model.StaticCases[currentCase].DefaultContentDensity);
			densityPage.SetDensity((ContentDensity)m_SharedLoad);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateLoadingPageDensity()
		{
			if (Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.DefineInterpreter( 512 ))
			{
				return;
			}
			_LoadingPage.ClearDataGrid();
			_LoadingPage.AddColoredColumn("", Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 1064 ), 50);
			_LoadingPage.AddColumn(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 1068 ), Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 992 ), 50, "");
			// Only name and density columns are added; no unit label is appended here.
			_LoadingPage.AddColumn(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 148 ), Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 1000 ), 50, "");

			// Unlike the operating-condition rows, these rows are kept in a local list and not in
			// a field.
			List<LoadRow<Element, ContentDensity>> densityList = new List<LoadRow<Element, ContentDensity>>();
			
			StaticCase staticCase = model.StaticCases[currentCase];
			double minimum = Double.MaxValue, maximum = Double.MinValue;
			if( staticCase.DefaultContentDensity != null ) {
				LoadRow<Element, ContentDensity> defaultDensity = new LoadRow<Element, ContentDensity>();
				defaultDensity.Name = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 1080 );
				defaultDensity.m_Value = staticCase.DefaultContentDensity;
				// For density rows, F1 is set as soon as a row is created rather than in a later
				// pass.
				defaultDensity.F1 = defaultDensity.m_Value.Density;
				densityList.Add(defaultDensity);
			}
			foreach ( Element element in model.Elements) {
				DensityRowFinder closure = new DensityRowFinder();
				closure.density = staticCase.GetContentDensity(element);
				if( closure.density == null ) continue;
				// Grouping works as in UpdateLoadingPageOper: the first row that HoldsSameLoad
				// accepts, or a new row for that density.
				LoadRow<Element, ContentDensity> density = densityList.Find(closure.HoldsSameLoad);
				if( density == null ) {
					density = new LoadRow<Element, ContentDensity>();
					densityList.Add(density);
					density.m_Value = closure.density;
					density.F1 = closure.density.Density;
				}
				density.m_Objects.Add(element);
			}
			// With no rows, the grid keeps only its column headers and the scene is not
			// invalidated.
			if (densityList.Count == 0)
			{
				return;
			}
			densityList.Sort(delegate(LoadRow<Element,ContentDensity>before, LoadRow<Element,ContentDensity>afterwards) { return before.F1.CompareTo(afterwards.F1);});
			
			// After the ascending sort, the first and last rows supply the bounds used for
			// coloring.
			minimum = densityList[0].F1;
			maximum = densityList.Last().F1;
			foreach (LoadRow<Element, ContentDensity> group in densityList) {
				if (group.Name != Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 1080 ))
				{
					group.Name = group.m_Objects[0].Node1.Name + Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString( 1052 ) + group.m_Objects.Last().Node2.Name;
				}
				
				// Example: densities 800, 1000 and 1200 give ratios 0, 0.5 and 1.
				double ratio = minimum == maximum ? 0 : (group.F1 - minimum) / (maximum - minimum);
				group.Brush = new System.Windows.Media.SolidColorBrush(WPFUtils._GetMapColor(ratio));
				System.Drawing.Color c = WPFUtils.GetMapColor(ratio);
				foreach (Element item in group.m_Objects)
				{
					bool repository = CancelWrapper();
					if  (!( ViewWrapper() ))
					{
						_DrawController.AddElementToColorList(item, c);
					}
					
				}
				// The row is added to the grid after its name and brush are set.
				_LoadingPage.dataGrid.Items.Add(group);
			}
			// Invalidating once after all rows are processed redraws the scene with the queued
			// element colors.
			_DrawController.InvalidateScene(false);
		}
	}
}
