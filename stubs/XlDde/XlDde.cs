// Stand-in for the XlDde library: a DDE server over Windows DDE to which QUIK exports its
// tables in the XlTable format. There is no Windows DDE here: the server keeps its channels
// by topic, and Poke(topic, bytes) plays QUIK's part, handing the table to the channel.
// XlTable parses the real XlTable binary format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace XlDde
{
    /// <summary>Таблица в формате XlTable: блоки (тип, размер, данные), первый блок - размер таблицы</summary>
    public class XlTable
    {
        public enum BlockType { Table = 16, Float = 1, String = 2, Bool = 3, Error = 4, Blank = 5, Int = 6, Skip = 7 }

        private static readonly Encoding Ansi;
        private readonly BinaryReader _reader;
        private BlockType _block;
        private int _blockEnd, _blockCount;

        static XlTable()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Ansi = Encoding.GetEncoding(1251);
        }

        public XlTable(byte[] data)
        {
            _reader = new BinaryReader(new MemoryStream(data));
            if ((BlockType)_reader.ReadUInt16() != BlockType.Table || _reader.ReadUInt16() != 4)
                throw new InvalidDataException("Нет блока размера таблицы XlTable");
            Rows = _reader.ReadUInt16();
            Columns = _reader.ReadUInt16();
            _blockEnd = (int)_reader.BaseStream.Position;
        }

        public int Rows { get; private set; }
        public int Columns { get; private set; }
        public BlockType ValueType { get; private set; }
        public double FloatValue { get; private set; }
        public string StringValue { get; private set; }

        /// <summary>Читает следующую ячейку (слева направо, сверху вниз)</summary>
        public void ReadValue()
        {
            if (_blockCount == 0 && _reader.BaseStream.Position >= _blockEnd)
            {
                _block = (BlockType)_reader.ReadUInt16();
                int size = _reader.ReadUInt16();
                _blockEnd = (int)_reader.BaseStream.Position + size;
                if (_block == BlockType.Blank || _block == BlockType.Skip)
                    _blockCount = _reader.ReadUInt16();
            }
            ValueType = _block;
            FloatValue = 0;
            StringValue = "";
            switch (_block)
            {
                case BlockType.Float:
                    FloatValue = _reader.ReadDouble();
                    StringValue = FloatValue.ToString(CultureInfo.InvariantCulture);
                    break;
                case BlockType.String:
                    StringValue = Ansi.GetString(_reader.ReadBytes(_reader.ReadByte()));
                    double value;
                    if (double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                        FloatValue = value;
                    break;
                case BlockType.Bool:
                case BlockType.Error:
                case BlockType.Int:
                    FloatValue = _reader.ReadUInt16();
                    StringValue = FloatValue.ToString(CultureInfo.InvariantCulture);
                    break;
                case BlockType.Blank:
                case BlockType.Skip:
                    _blockCount--;
                    break;
                default:
                    throw new InvalidDataException("Неизвестный блок XlTable: " + (int)_block);
            }
        }
    }

    /// <summary>Канал DDE-сервера: одна тема, одна таблица QUIK</summary>
    public abstract class XlDdeChannel
    {
        /// <summary>Названия столбцов таблицы (первая строка, присланная QUIK)</summary>
        protected List<string> Namespace = new List<string>();

        /// <summary>Сообщение об ошибке настройки таблицы уже показано</summary>
        protected bool IsShowMessage;

        /// <summary>Значение ячейки годно к обработке (не ошибка)</summary>
        protected bool IsSend(XlTable xt)
        {
            return xt.ValueType != XlTable.BlockType.Error;
        }

        protected abstract void ProcessTable(XlTable xt, string topic);

        internal void Process(byte[] data, string topic)
        {
            ProcessTable(new XlTable(data), topic);
        }

        public virtual void Disconnected(bool isConnected)
        {
        }
    }

    /// <summary>DDE-сервер с каналами по темам</summary>
    public class XlDdeServer : IDisposable
    {
        private readonly Dictionary<string, XlDdeChannel> _channels = new Dictionary<string, XlDdeChannel>();

        public XlDdeServer(string service)
        {
        }
        public bool IsRegistered { get; private set; }

        public void AddChannel(string topic, XlDdeChannel channel)
        {
            _channels[topic] = channel;
        }

        public void Register()
        {
            IsRegistered = true;
        }

        public void Unregister()
        {
            IsRegistered = false;
        }

        /// <summary>QUIK присылает таблицу в тему; false, если сервер не зарегистрирован или темы нет</summary>
        public bool Poke(string topic, byte[] data)
        {
            XlDdeChannel channel;
            if (!IsRegistered || !_channels.TryGetValue(topic, out channel))
                return false;
            channel.Process(data, topic);
            return true;
        }

        public void Disconnect()
        {
            foreach (var channel in _channels.Values)
                channel.Disconnected(false);
        }

        public void Dispose()
        {
            _channels.Clear();
        }
    }
}
