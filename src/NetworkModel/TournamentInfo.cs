using System;
using System.Collections.Generic;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace NetworkModel
{
    /// <summary>
    /// Информация о текущем турнире игрока
    /// </summary>
    #if !SILVERLIGHT
    [Serializable]
    #endif
    public class TournamentInfo : TAbstractBase, TBase
    {
        /// <summary>
        /// Название турнира
        /// </summary>
        public string Tournament
        {
            get;
            set;
        }

        /// <summary>
        /// Список оппонентов
        /// </summary>
        public List<TournamentOpponent> Opponents
        {
            get;
            set;
        }

        public int InVersus
        {
            get;
            set;
        }

        private int _defeatsNum;
        /// <summary>
        /// Количество непобед в турнире
        /// </summary>
        public int DefeatsNum
        {
            get
            {
                return _defeatsNum;
            }
            set
            {
                __isset.defeatsNum = true;
                this._defeatsNum = value;
            }
        }

        private int _falseStartCount;
        /// <summary>
        /// Количество фальстартов
        /// </summary>
        public int FalseStartCount
        {
            get
            {
                return _falseStartCount;
            }
            set
            {
                __isset.falseStartCount = true;
                this._falseStartCount = value;
            }
        }


        public Isset __isset;
        #if !SILVERLIGHT
        [Serializable]
        #endif
        public struct Isset {
            public bool defeatsNum;
            public bool falseStartCount;
        }

        public TournamentInfo() {
            this._defeatsNum = 0;
            this.__isset.defeatsNum = true;
            this._falseStartCount = 0;
            this.__isset.falseStartCount = true;
        }

        public TournamentInfo(string tournament, List<TournamentOpponent> opponents, int inVersus) : this() {
            this.Tournament = tournament;
            this.Opponents = opponents;
            this.InVersus = inVersus;
        }

        public void Read (TProtocol iprot)
        {
            bool isset_tournament = false;
            bool isset_opponents = false;
            bool isset_inVersus = false;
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
                        if (field.Type == TType.String) {
                            Tournament = iprot.ReadString();
                            isset_tournament = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.List) {
                            {
                                Opponents = new List<TournamentOpponent>();
                                TList _list133 = iprot.ReadListBegin();
                                for( int _i134 = 0; _i134 < _list133.Count; ++_i134)
                                {
                                    TournamentOpponent _elem135;
                                    _elem135 = new TournamentOpponent();
                                    _elem135.Read(iprot);
                                    Opponents.Add(_elem135);
                                }
                                iprot.ReadListEnd();
                            }
                            isset_opponents = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.I32) {
                            InVersus = iprot.ReadI32();
                            isset_inVersus = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        if (field.Type == TType.I32) {
                            DefeatsNum = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 6:
                        if (field.Type == TType.I32) {
                            FalseStartCount = iprot.ReadI32();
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
            if (!isset_tournament)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_opponents)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_inVersus)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("TournamentInfo");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "tournament";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Tournament);
            oprot.WriteFieldEnd();
            field.Name = "opponents";
            field.Type = TType.List;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            {
                oprot.WriteListBegin(new TList(TType.Struct, Opponents.Count));
                foreach (TournamentOpponent _iter136 in Opponents)
                {
                    _iter136.Write(oprot);
                }
                oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
            field.Name = "inVersus";
            field.Type = TType.I32;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(InVersus);
            oprot.WriteFieldEnd();
            if (__isset.defeatsNum) {
              field.Name = "defeatsNum";
              field.Type = TType.I32;
              field.ID = 5;
              oprot.WriteFieldBegin(field);
              oprot.WriteI32(DefeatsNum);
              oprot.WriteFieldEnd();
            }
            if (__isset.falseStartCount) {
              field.Name = "falseStartCount";
              field.Type = TType.I32;
              field.ID = 6;
              oprot.WriteFieldBegin(field);
              oprot.WriteI32(FalseStartCount);
              oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("TournamentInfo(");
            __sb.Append(", Tournament: ");
            __sb.Append(this.Tournament);
            __sb.Append(", Opponents: ");
            __sb.Append(this.Opponents);
            __sb.Append(", InVersus: ");
            __sb.Append(this.InVersus);
            if (__isset.defeatsNum) {
              __sb.Append(", DefeatsNum: ");
              __sb.Append(this.DefeatsNum);
            }
            if (__isset.falseStartCount) {
              __sb.Append(", FalseStartCount: ");
              __sb.Append(this.FalseStartCount);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
