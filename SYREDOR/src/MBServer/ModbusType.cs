namespace SYREDOR.MBServer
{
    public enum ModbusType
    {
        ModbusRtu,
        ModbusTcp,
        ModbusOnTcp
    }
}
