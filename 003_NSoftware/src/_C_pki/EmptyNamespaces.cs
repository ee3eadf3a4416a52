// Namespaces C files name in using directives that nothing declares (declared empty so the directives resolve).
namespace SBUtils.Trace { }
