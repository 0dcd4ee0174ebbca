// Namespaces that MainViewModel imports (using) and that hold none of the types it calls here.
namespace MetaPiping.CTabs.Valve { }
namespace MetaPiping.Definitions { }
namespace MetaPiping.Forms { }
namespace MetaPiping.Types { }
namespace Obdanix.TraceArchive { }
namespace Obdanix.LicenseManagement { }
namespace Obdanix.Input { }
namespace Obdanix.RuleBuilderServices { }
namespace Obdanix.Helper { }
namespace Obdanix.Controls { }
