using System;

namespace TalraRo.TableXplorer.Azure.Gen
{
    /// <summary>
    /// Forward-only character cursor over a pattern string with one-step back-up; -1 marks the end.
    /// </summary>
    internal class RegexpStringReader
    {
        private string  _S;
        private int     _Length;
        private int     _Pos;
    
        public RegexpStringReader(string s)
        {
            #region Sanity check

            // An empty string throws ArgumentNullException as well as null does.
            if (string.IsNullOrEmpty(s))
                throw new ArgumentNullException("s");

            #endregion

            _S = s;
            _Length = s.Length;
        }

        public int Read(char[] buffer)
        {
            #region Sanity check

            if (buffer == null)
                throw new ArgumentNullException("buffer");

            #endregion

            // Stops early at the end of the string and returns how many characters were filled;
            // the rest of the buffer is left untouched.
            for (int i = 0; i < buffer.Length; i++)
            {
                int num = Read();
                if (num < 0)
                {
                    return i;
                }
                buffer[i] = Convert.ToChar(num);
            }
            return buffer.Length;
        }

        public int Read()
        {
            if (_Pos == _Length)
            {
                return -1;
            }
            return (int) _S[_Pos++];
        }

        public int Peek()
        {
            if (_Pos == _Length)
            {
                return -1;
            }
            // Unlike Read, leaves the position unchanged.
            return _S[_Pos];
        }

        public void UndoRead()
        {
            // At the start of the string this does nothing, so extra undos cannot move before
            // zero.
            if (_Pos > 0)
                _Pos--;
        }

        public int Position
        {
            get
            {
                return _Pos;
            }
        }
    }


 }
