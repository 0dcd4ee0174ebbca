/*
 * Describes a spring hanger as an axial restraint with a preset Force and an optional PinnedCase.
 * Unlike the restraints that rely on defaults, Stiffness and Force are always written and are
 * required on reading. PinnedCase is stored only when it is not None and is restored as None when
 * absent.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
	public class SpringHanger : AxialRestraint, IDuplicatable
	{
		#region Properties

		public double Force { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
		
		public PinnedCase PinnedCase { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		#endregion

		#region Overrides

		public override string Description { [MethodImpl(MethodImplOptions.NoInlining)] get { return "TYPE 23 Spring Hanger"; } }
		public override string Properties { [MethodImpl(MethodImplOptions.NoInlining)] get
											  {
												  return string.Format("  {0}   {1,12:f4} {2,10:f4} {3,12:f4}"
																	   , this.Node.Name
																	   , this.Node.Coor.X
																	   , this.Node.Coor.Y
																	   , this.Node.Coor.Z
																	  );
											  }
									}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SpringHanger()
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> aProperties = base.GetProperties(aModel);
            aProperties.Add("Stiffness", Stiffness);
            aProperties.Add("Force", Force);
            if (PinnedCase != PinnedCase.None)
            {
                aProperties.Add("PinnedCase", PinnedCase);
            }
            return aProperties;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            // The indexer throws KeyNotFoundException if Stiffness or Force is missing, so every
            // dictionary passed in must hold both keys as boxed doubles.
            Stiffness = (double)aProperties["Stiffness"];
            Force = (double)aProperties["Force"];
            object aValue;
            PinnedCase = aProperties.TryGetValue("PinnedCase", out aValue) ? (PinnedCase)aValue : PinnedCase.None;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShallowCopy(object other)
		{
			base.ShallowCopy(other);
			// Copies only Force and PinnedCase itself; Stiffness is not assigned in this method.
			SpringHanger source = (SpringHanger)other;
			Force = source.Force;
			PinnedCase = source.PinnedCase;
		}
	}
}
