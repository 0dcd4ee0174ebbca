/*
 * Gives graph nodes a shared initialization flag and empty virtual hooks that derived nodes
 * override.
 */
namespace Obdanix.MetaPiping.Project {
	public class BaseGraphNode {
		public BaseGraphNode()
        {
		}

		public bool IsInitialized { get; set; }

        public virtual void OnInitializeObject(object source)
        {
        }

		public virtual void SetNewPosition()
        {
        }

		public virtual void ClearValues()
        {
		}

		public virtual void SetProperties()
		{
		}
	}
}
