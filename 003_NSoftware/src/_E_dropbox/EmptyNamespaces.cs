// Namespaces the Dropbox storage files name in using directives and that no unit declares.
namespace SBErrorCodes { }
