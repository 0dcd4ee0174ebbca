using Obdanix.MetaPiping.Core;

namespace Obdanix.Reporting
{
    /// <summary>
    /// Load Item Model with Force Moment
    /// </summary>
    public class ReportLoadForceMoment
    {
        /// <summary>
        /// Identifies the load this entry belongs to. loadTitle is the label shown for it.
        /// </summary>
        public int loadId;
        public string loadTitle;
        /// <summary>
        /// The node the force and moment components act on.
        /// </summary>
        public Node node;
        public double fx;
        public double fy;
        public double fz;
        public double mx;
        public double my;
        public double mz;
        /// <summary>
        /// Marks whether the components are in local axes. The node-load listing prints "(Global)"
        /// for loads whose Local flag is false.
        /// </summary>
        public bool local;
    }

    /// <summary>
    /// Load Item Model with Dynamic Node Load
    /// </summary>
    public class ReportDynamicNodeLoad
    {
        /// <summary>
        /// Holds a dynamic node load with the node it applies to and the title of its load.
        /// </summary>
        public string loadTitle;
        public Node node;
        public DynamicNodeLoad load;
    }

    /// <summary>
    /// Load Item Model with Movement
    /// </summary>
    public class ReportLoadMovement
    {
        /// <summary>
        /// Displacement components dx–dz and rotations rx–rz applied at the node.
        /// </summary>
        public int loadId;
        public string loadTitle;
        public Node node;
        public double dx;
        public double dy;
        public double dz;
        public double rx;
        public double ry;
        public double rz;
        public bool local;
    }

    /// <summary>
    /// Load Item Model with Temperature
    /// </summary>
    public class ReportLoadTemperature
    {
        /// <summary>
        /// Temperature and pressure for one element under one load. isDefault marks entries that
        /// take the default values.
        /// </summary>
        public int loadId;
        public string loadTitle;
        public Element element;
        public bool isDefault;
        public double temperature;
        public double pressure;
    }

    /// <summary>
    /// Load Item Model with Density
    /// </summary>
    public class ReportLoadDensity
    {
        /// <summary>
        /// Content density for one element under one load. isDefault marks default entries.
        /// </summary>
        public int loadId;
        public string loadTitle;
        public Element element;
        public bool isDefault;
        public double density;
    }

    /// <summary>
    /// Load Item Model with Stratification
    /// </summary>
    public class ReportLoadStratification
    {
        /// <summary>
        /// Stratification assigned to one element under one load.
        /// </summary>
        public int loadId;
        public string loadTitle;
        public Element element;
        public Stratification stratification;
    }

    /// <summary>
    /// Load Item Model with Cold Spring
    /// </summary>
    public class ReportLoadColdSpring
    {
        /// <summary>
        /// Cold spring length for one element under one load.
        /// </summary>
        public int loadId;
        public string loadTitle;
        public Element element;
        public double length;
    }

    /// <summary>
    /// Load Item Model with Acceleration
    /// </summary>
    public class ReportLoadAcceleration
    {
        /// <summary>
        /// Static acceleration components gx, gy and gz for one element under one load.
        /// </summary>
        public int loadId;
        public string loadTitle;
        public Element element;
        public bool isDefault;
        public double gx;
        public double gy;
        public double gz;
    }

    /// <summary>
    /// Load Item Model with Transient
    /// </summary>
    public class ReportLoadTransient
    {
        /// <summary>
        /// Refers to a transient by name for one element under one load.
        /// </summary>
        public int loadId;
        public string loadTitle;
        public Element element;
        public bool isDefault;
        public string transientName;
    }

    /// <summary>
    /// Load Item Model with Combination
    /// </summary>
    public class ReportLoadCombination
    {
        /// <summary>
        /// firstLine marks the first row of a combination, so the rows that follow can be told
        /// apart.
        /// </summary>
        public bool firstLine;
        /// <summary>
        /// The factor and case text shown for one term of the combination.
        /// </summary>
        public string factorxcase;
        public CombiCase combiCase;
    }

    /// <summary>
    /// Load Item Model with Distributed Force
    /// </summary>
    public class ReportDistributedForce
    {
        /// <summary>
        /// Distributed load on one element: its type, magnitude p, and direction components x, y
        /// and z.
        /// </summary>
        public int loadId;
        public string loadTitle;
        public Element element;
        public bool isDefault;
        public DistributedLoadType type;
        public double p;
        public double x;
        public double y;
        public double z;
    }

    /// <summary>
    /// Reaction Component Item Model
    /// </summary>
    public class ReportCaseComponent
    {
        /// <summary>
        /// Id and Title of a load or case component. Title is the text result tables print in their
        /// load columns.
        /// </summary>
        public int Id;
        public string Title;
    }

    /// <summary>
    /// Displacement Item Model
    /// </summary>
    public class ReportDisplacement
    {
        /// <summary>
        /// Displacement of one node under one load component.
        /// </summary>
        public Node node;
        public ReportCaseComponent load;

        public double dx;
        public double dy;
        public double dz;
        public double rx;
        public double ry;
        public double rz;
    }

    /// <summary>
    /// Force And Moment Item Model
    /// </summary>
    public class ReportForceMoment
    {
        /// <summary>
        /// Forces and moments at one node of one element under one load component.
        /// </summary>
        public Element element;
        public Node node;
        public ReportCaseComponent load;

        public double fx;
        public double fy;
        public double fz;
        public double mx;
        public double my;
        public double mz;
    }

    /// <summary>
    /// Reaction Item Model
    /// </summary>
    public class ReportReaction
    {
        /// <summary>
        /// Reaction forces and moments at one node under one load component.
        /// </summary>
        public Node node;
        public ReportCaseComponent load;

        public double fx;
        public double fy;
        public double fz;
        public double mx;
        public double my;
        public double mz;
    }

    /// <summary>
    /// Stress Item Model
    /// </summary>
    public class ReportStress
    {
        /// <summary>
        /// Stress value for one element under one load component.
        /// </summary>
        public Element element;
        public ReportCaseComponent load;
        public double stress;
    }

    /// <summary>
    /// Material Item Model
    /// </summary>
    public class ReportMaterial
    {
        /// <summary>
        /// A material paired with the temperature at which it is listed.
        /// </summary>
        public Material material;
        public double temperature;
    }

    /// <summary>
    /// Anchor and Plate Item Model
    /// </summary>
    public class ReportAnchorPlateRatio
    {
        /// <summary>
        /// Ratio for one restraint under one load component.
        /// </summary>
        public Restraint restraint;
        public ReportCaseComponent load;
        public double ratio;
    }

    /// <summary>
    /// Join Ratio Item Model
    /// </summary>
    public class ReportJointRatio
    {
        /// <summary>
        /// Ratio for one element/node pair under one load component.
        /// </summary>
        public Element element;
        public Node node;
        public ReportCaseComponent load;
        public double ratio;
    }
}
