/*
 * Holds two Rabbit_Instance values, Rabbit and Rabbit_Master, as one value type.
 */
namespace SBRabbit
{
    public struct Rabbit_Context
    {
        public Rabbit_Instance Rabbit;
        public Rabbit_Instance Rabbit_Master;
    }
}
