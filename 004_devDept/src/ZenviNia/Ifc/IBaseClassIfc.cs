/*
 * IFC entity contract that extends the STEP entity and exposes its IFC database.
 */
namespace ZenviNia.Ifc
{
	internal interface IBaseClassIfc : ZenviNia.STEP.ISTEPEntity
	{
		DatabaseIfc Database { get; }
	}
}
