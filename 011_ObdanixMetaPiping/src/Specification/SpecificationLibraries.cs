/*
 * Groups a specification name with the specification, piping and material library models that go
 * with it, so one object carries all three; the constructor only stores the four given values in
 * public fields.
 */
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Specification
{
    public class SpecificationLibraries
    {
        public string specificationName;
        public SpecificationLibraryModel specification;
        public PipingLibraryModel pipingLibrary;
        public MaterialLibraryModel materialLibrary;

        public SpecificationLibraries(string aSpecificationName, SpecificationLibraryModel aSpecification, PipingLibraryModel aPipingLibrary, MaterialLibraryModel aMaterialLibrary)
        {
            specificationName = aSpecificationName;
            specification = aSpecification;
            pipingLibrary = aPipingLibrary;
            materialLibrary = aMaterialLibrary;
        }
    }
}
