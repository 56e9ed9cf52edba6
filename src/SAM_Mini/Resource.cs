/*
 * Empty subclass that exposes Android resource constants under this namespace.
 */
using Android.Runtime;

namespace SAM_Mini;

public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant
{
}
