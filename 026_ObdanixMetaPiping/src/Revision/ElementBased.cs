/*
 * Holds one Element reference through a plain get/set property; it stays null until assigned.
 */
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Revision
{
    public class ElementBased
    {
        Element m_Element;

        public Element element
        {
            get => m_Element;
            set => m_Element = value;
        }


    }
}
