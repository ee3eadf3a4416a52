// Namespaces that chunk E units name in using directives and that no unit declares.
namespace SysUtils { }
