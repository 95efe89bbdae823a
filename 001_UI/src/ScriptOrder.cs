/*
 * Attribute that carries one integer order, stored as the constructor receives it.
 */
using System;

public class ScriptOrder : Attribute
{
    public int order;
    public ScriptOrder(int order)
    {
        this.order = order;
    }
}
