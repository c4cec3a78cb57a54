using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace NetworkModel
{
    /// <summary>
    /// Статистика игрока за все время, турниры
    /// </summary>
    #if !SILVERLIGHT
    [Serializable]
    #endif
    public class TournamentStats : TAbstractBase, TBase
    {
        /// <summary>
        /// Количество сыгранных турниров
        /// </summary>
        public int TournamentsPlayed
        {
            get;
            set;
        }

        /// <summary>
        /// Общее количество побед в турнирах за все время
        /// </summary>
        public int Wins
        {
            get;
            set;
        }

        private string _timeStamp;
        /// <summary>
        /// Отметка времени
        /// </summary>
        public string TimeStamp
        {
            get
            {
                return _timeStamp;
            }
            set
            {
                __isset.timeStamp = true;
                this._timeStamp = value;
            }
        }


        public Isset __isset;
        #if !SILVERLIGHT
        [Serializable]
        #endif
        public struct Isset {
            public bool timeStamp;
        }

        public TournamentStats() {
        }

        public TournamentStats(int tournamentsPlayed, int wins) : this() {
            this.TournamentsPlayed = tournamentsPlayed;
            this.Wins = wins;
        }

        public void Read (TProtocol iprot)
        {
            bool isset_tournamentsPlayed = false;
            bool isset_wins = false;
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
                            TournamentsPlayed = iprot.ReadI32();
                            isset_tournamentsPlayed = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I32) {
                            Wins = iprot.ReadI32();
                            isset_wins = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.String) {
                            TimeStamp = iprot.ReadString();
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
            if (!isset_tournamentsPlayed)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_wins)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("TournamentStats");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "tournamentsPlayed";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(TournamentsPlayed);
            oprot.WriteFieldEnd();
            field.Name = "wins";
            field.Type = TType.I32;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Wins);
            oprot.WriteFieldEnd();
            if (TimeStamp != null && __isset.timeStamp) {
              field.Name = "timeStamp";
              field.Type = TType.String;
              field.ID = 3;
              oprot.WriteFieldBegin(field);
              oprot.WriteString(TimeStamp);
              oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("TournamentStats(");
            __sb.Append(", TournamentsPlayed: ");
            __sb.Append(this.TournamentsPlayed);
            __sb.Append(", Wins: ");
            __sb.Append(this.Wins);
            if (TimeStamp != null && __isset.timeStamp) {
              __sb.Append(", TimeStamp: ");
              __sb.Append(this.TimeStamp);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
