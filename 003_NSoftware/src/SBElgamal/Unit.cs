/*
 * Declares Unit as a subclass of __Global for this namespace.
 */
namespace SBElgamal {

public class Unit : __Global
    {

    }
}
