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
    /// TournamentOpponent содержит всю необходимую информацию о сопернике.
    /// </summary>
    #if !SILVERLIGHT
    [Serializable]
    #endif
    public class TournamentOpponent : TAbstractBase, TBase
    {

        private bool _raceCar;

        public Isset __isset;
        #if !SILVERLIGHT
        [Serializable]
        #endif
        public struct Isset {
            public bool raceCar;
        }

        public TournamentOpponent() {
        }

        public TournamentOpponent(string car, string name, bool isPlayed, bool defeated, double time, double fakeRating, List<int> fakeBoosters, int paintId, double minReaction, double maxReaction, int carClass) : this() {
            this.Car = car;
            this.Name = name;
            this.IsPlayed = isPlayed;
            this.Defeated = defeated;
            this.Time = time;
            this.FakeRating = fakeRating;
            this.FakeBoosters = fakeBoosters;
            this.PaintId = paintId;
            this.MinReaction = minReaction;
            this.MaxReaction = maxReaction;
            this.CarClass = carClass;
        }

        public string Car { get; set; }

        public string Name { get; set; }

        public bool IsPlayed { get; set; }

        public bool Defeated { get; set; }

        public double Time { get; set; }

        public double FakeRating { get; set; }

        public List<int> FakeBoosters { get; set; }

        public int PaintId { get; set; }

        public double MinReaction { get; set; }

        public double MaxReaction { get; set; }

        public int CarClass { get; set; }

        public bool RaceCar
        {
            get
            {
                return _raceCar;
            }
            set
            {
                __isset.raceCar = true;
                this._raceCar = value;
            }
        }

        public void Read (TProtocol iprot)
        {
            bool isset_car = false;
            bool isset_name = false;
            bool isset_isPlayed = false;
            bool isset_defeated = false;
            bool isset_time = false;
            bool isset_fakeRating = false;
            bool isset_fakeBoosters = false;
            bool isset_paintId = false;
            bool isset_minReaction = false;
            bool isset_maxReaction = false;
            bool isset_carClass = false;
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
                            Car = iprot.ReadString();
                            isset_car = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.String) {
                            Name = iprot.ReadString();
                            isset_name = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.Bool) {
                            IsPlayed = iprot.ReadBool();
                            isset_isPlayed = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.Bool) {
                            Defeated = iprot.ReadBool();
                            isset_defeated = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        if (field.Type == TType.Double) {
                            Time = iprot.ReadDouble();
                            isset_time = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 6:
                        if (field.Type == TType.Double) {
                            FakeRating = iprot.ReadDouble();
                            isset_fakeRating = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 7:
                        if (field.Type == TType.List) {
                            {
                                FakeBoosters = new List<int>();
                                TList _list52 = iprot.ReadListBegin();
                                for( int _i53 = 0; _i53 < _list52.Count; ++_i53)
                                {
                                    int _elem54;
                                    _elem54 = iprot.ReadI32();
                                    FakeBoosters.Add(_elem54);
                                }
                                iprot.ReadListEnd();
                            }
                            isset_fakeBoosters = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 8:
                        if (field.Type == TType.I32) {
                            PaintId = iprot.ReadI32();
                            isset_paintId = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 9:
                        if (field.Type == TType.Double) {
                            MinReaction = iprot.ReadDouble();
                            isset_minReaction = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 10:
                        if (field.Type == TType.Double) {
                            MaxReaction = iprot.ReadDouble();
                            isset_maxReaction = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 11:
                        if (field.Type == TType.I32) {
                            CarClass = iprot.ReadI32();
                            isset_carClass = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 12:
                        if (field.Type == TType.Bool) {
                            RaceCar = iprot.ReadBool();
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
            if (!isset_car)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_name)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_isPlayed)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_defeated)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_time)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_fakeRating)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_fakeBoosters)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_paintId)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_minReaction)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_maxReaction)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_carClass)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("TournamentOpponent");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "car";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Car);
            oprot.WriteFieldEnd();
            field.Name = "name";
            field.Type = TType.String;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Name);
            oprot.WriteFieldEnd();
            field.Name = "isPlayed";
            field.Type = TType.Bool;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(IsPlayed);
            oprot.WriteFieldEnd();
            field.Name = "defeated";
            field.Type = TType.Bool;
            field.ID = 4;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Defeated);
            oprot.WriteFieldEnd();
            field.Name = "time";
            field.Type = TType.Double;
            field.ID = 5;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(Time);
            oprot.WriteFieldEnd();
            field.Name = "fakeRating";
            field.Type = TType.Double;
            field.ID = 6;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(FakeRating);
            oprot.WriteFieldEnd();
            field.Name = "fakeBoosters";
            field.Type = TType.List;
            field.ID = 7;
            oprot.WriteFieldBegin(field);
            {
                oprot.WriteListBegin(new TList(TType.I32, FakeBoosters.Count));
                foreach (int _iter55 in FakeBoosters)
                {
                    oprot.WriteI32(_iter55);
                }
                oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
            field.Name = "paintId";
            field.Type = TType.I32;
            field.ID = 8;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(PaintId);
            oprot.WriteFieldEnd();
            field.Name = "minReaction";
            field.Type = TType.Double;
            field.ID = 9;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(MinReaction);
            oprot.WriteFieldEnd();
            field.Name = "maxReaction";
            field.Type = TType.Double;
            field.ID = 10;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(MaxReaction);
            oprot.WriteFieldEnd();
            field.Name = "carClass";
            field.Type = TType.I32;
            field.ID = 11;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(CarClass);
            oprot.WriteFieldEnd();
            if (__isset.raceCar) {
              field.Name = "raceCar";
              field.Type = TType.Bool;
              field.ID = 12;
              oprot.WriteFieldBegin(field);
              oprot.WriteBool(RaceCar);
              oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("TournamentOpponent(");
            __sb.Append(", Car: ");
            __sb.Append(this.Car);
            __sb.Append(", Name: ");
            __sb.Append(this.Name);
            __sb.Append(", IsPlayed: ");
            __sb.Append(this.IsPlayed);
            __sb.Append(", Defeated: ");
            __sb.Append(this.Defeated);
            __sb.Append(", Time: ");
            __sb.Append(this.Time);
            __sb.Append(", FakeRating: ");
            __sb.Append(this.FakeRating);
            __sb.Append(", FakeBoosters: ");
            __sb.Append(this.FakeBoosters);
            __sb.Append(", PaintId: ");
            __sb.Append(this.PaintId);
            __sb.Append(", MinReaction: ");
            __sb.Append(this.MinReaction);
            __sb.Append(", MaxReaction: ");
            __sb.Append(this.MaxReaction);
            __sb.Append(", CarClass: ");
            __sb.Append(this.CarClass);
            if (__isset.raceCar) {
              __sb.Append(", RaceCar: ");
              __sb.Append(this.RaceCar);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
