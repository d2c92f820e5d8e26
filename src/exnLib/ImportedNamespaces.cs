// Namespaces of the application's libraries that files of the module import, but from which they use
// no type.
namespace exnMsrmnts2dBase.Propert
{
}

namespace exnMsrmntsBase.BasePropert
{
}

namespace exnMsrmnts2d.Data
{
}
