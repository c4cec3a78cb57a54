using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace NetworkModel
{
    /// <summary>
    /// Информация о подземке игрока
    /// </summary>
    #if !SILVERLIGHT
    [Serializable]
    #endif
    public class UndergroundInfo : TAbstractBase, TBase
    {
        /// <summary>
        /// Количество подземных тикетов
        /// </summary>
        public int TicketsCount
        {
            get;
            set;
        }

        /// <summary>
        /// Время начала отсчета доначисления тикетов
        /// </summary>
        public long TicketCounterStarted
        {
            get;
            set;
        }

        public UndergroundInfo() {
        }

        public UndergroundInfo(int ticketsCount, long ticketCounterStarted) : this() {
            this.TicketsCount = ticketsCount;
            this.TicketCounterStarted = ticketCounterStarted;
        }

        public void Read (TProtocol iprot)
        {
            bool isset_ticketsCount = false;
            bool isset_ticketCounterStarted = false;
            TField field;
            iprot.ReadStructBegin();
            while (true)
            {
                field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop) { 
                    break;
                }
                switch (field.ID)
                {
                    case 1:
                        if (field.Type == TType.I32) {
                            TicketsCount = iprot.ReadI32();
                            isset_ticketsCount = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I64) {
                            TicketCounterStarted = iprot.ReadI64();
                            isset_ticketCounterStarted = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
            if (!isset_ticketsCount)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_ticketCounterStarted)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("UndergroundInfo");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "ticketsCount";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(TicketsCount);
            oprot.WriteFieldEnd();
            field.Name = "ticketCounterStarted";
            field.Type = TType.I64;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteI64(TicketCounterStarted);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("UndergroundInfo(");
            __sb.Append(", TicketsCount: ");
            __sb.Append(this.TicketsCount);
            __sb.Append(", TicketCounterStarted: ");
            __sb.Append(this.TicketCounterStarted);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
