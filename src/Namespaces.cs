// Namespaces that the scripts import but that hold no type of this project; they are declared so the
// imports resolve.
namespace FennoDor.Networking { }
namespace FennoDor.UI { }
namespace FennoDor.Event { }
namespace TKCore { }
namespace Communication { }
namespace CalvaLor.OnceOff { }
namespace CalvaLor.TkLog { }
namespace Framework { }
