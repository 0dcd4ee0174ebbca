/*
 * Constructing this class runs one static call on AlgoObjectMessage. ListMethod always returns
 * true and ConnectMethod always returns false.
 */
using System.Runtime.CompilerServices;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xaml;
using System.Windows.Media.Animation;


class ILLicenseModule
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ILLicenseModule()
	{
		Obdanix.Graph.Messages.AlgoObjectMessage.SLV0fFIsptsZtjvFft17();
	}

	internal static bool ListMethod()
	{
		return true;
	}

	internal static bool ConnectMethod()
	{
		return false;
	}
}
