/*
 * Merges the readings of the two sides, ZS and ZX, of one piece of equipment into one record. The
 * ZSSW and ZXSW setters count readings per side and set SaveFlag once both sides have at least
 * one, or one side has three; Init clears the counters but keeps the values. The ...BJ and ...ZT
 * properties derive "报警" or "正常" from the current values: a level still at -99 means "报警", as does
 * a DCDY value below 11.5 or below 10.
 */
using System;

namespace DataCollectServer.Model
{
    public class MdlZhaZhan
    {
        /// <summary>
        /// -99 is the level before a side's first reading; the alarm checks compare against exactly
        /// -99, so a real reading of -99 would also report "报警".
        /// </summary>
        private float _ZSSW = -99f;
        private float _ZXSW = -99f;
        /// <summary>
        /// Parsed from a fixed string and kept until ExecData sets the side's time.
        /// </summary>
        private DateTime _ZSCJSJ =DateTime.Parse("1900-01-01 00:00:00");
        private DateTime _ZXCJSJ = DateTime.Parse("1900-01-01 00:00:00");
        /// <summary>
        /// Set only by the level setters and cleared only by Init.
        /// </summary>
        private bool _saveFlag = false;
        /// <summary>
        /// Readings per side since the last Init.
        /// </summary>
        private int _zsswFlag = 0;
        private int _zxswFlag = 0;
        public int EquipId { get; set; }

        public DateTime ZSCJSJ
        {
            get
            {
                return _ZSCJSJ;
            }

            set
            {
                _ZSCJSJ = value;
            }
        }

        public DateTime ZXCJSJ
        {
            get
            {
                return _ZXCJSJ;
            }

            set
            {
                _ZXCJSJ = value;
            }
        }
        public float ZSSW
        {
            get
            {
                return _ZSSW;
            }

            set
            {
                _ZSSW = value;
                // Example: after Init, two ZS readings leave counts 2 and 0 with no save; a third
                // ZS reading, or one ZX reading, sets the flag.
                _zsswFlag++;
                if (_zsswFlag >= 3 || (_zsswFlag >= 1 && _zxswFlag >= 1))
                {
                    _saveFlag = true;
                }
            }
        }
        public float ZSKG { get; set; }

        public float ZXSW
        {
            get
            {
                return _ZXSW;
            }

            set
            {
                _ZXSW = value;
                _zxswFlag++;
                if (_zxswFlag >= 3 || (_zsswFlag >= 1 && _zxswFlag >= 1))
                {
                    _saveFlag = true;
                }
            }
        }
        public float ZXKG { get; set; }
        public float ZSXHZL { get; set; }
        public float ZXXHZL { get; set; }
        public float ZSDCDY { get; set; }
        public float ZXDCDY { get; set; }

        public string ZSSWDXBJ
        {
            get
            {
                // All three ZS level alarms use this same check, so they always agree.
                if (ZSSW == -99f)
                {
                    return "报警";
                }
                else
                {
                    return "正常";
                }
            }
        }
        public string ZSSWSXBJ
        {
            get
            {
                if (ZSSW == -99f)
                {
                    return "报警";
                }
                else
                {
                    return "正常";
                }
            }
        }
        public string ZSSWXXBJ
        {
            get
            {
                if (ZSSW == -99f)
                {
                    return "报警";
                }
                else
                {
                    return "正常";
                }
            }
        }
        public string ZXSWDXBJ
        {
            get
            {
                if (ZXSW == -99f)
                {
                    return "报警";
                }
                else
                {
                    return "正常";
                }
            }
        }
        public string ZXSWSXBJ
        {
            get
            {
                if (ZXSW == -99f)
                {
                    return "报警";
                }
                else
                {
                    return "正常";
                }
            }
        }
        public string ZXSWXXBJ
        {
            get
            {
                if (ZXSW == -99f)
                {
                    return "报警";
                }
                else
                {
                    return "正常";
                }
            }
        }
        public string ZSDCDYDBJ
        {
            get
            {
                // Below 11.5 gives "报警" here, and below 10 also in ZSDCDYGDBJ; ExecData writes 12,
                // which passes both.
                if (ZSDCDY < 11.5)
                {
                    return "报警";
                }
                else
                {
                    return "正常";
                }
            }
        }
        public string ZSDCDYGDBJ
        {
            get
            {
                if (ZSDCDY < 10)
                {
                    return "报警";
                }
                else
                {
                    return "正常";
                }
            }
        }
        public string ZSXM { get; set; }
        public string ZXDCDYDBJ
        {
            get
            {
                if (ZXDCDY < 11.5)
                {
                    return "报警";
                }
                else
                {
                    return "正常";
                }
            }
        }
        public string ZXDCDYGDBJ
        {
            get
            {
                if (ZXDCDY < 10)
                {
                    return "报警";
                }
                else
                {
                    return "正常";
                }
            }
        }
        public string ZXXM { get; set; }
        public string ZSSWZT
        {
            get
            {
                // With three identical checks this is "报警" exactly when ZSSW is -99.
                if (ZSSWDXBJ == "正常" && ZSSWSXBJ == "正常" && ZSSWXXBJ == "正常")
                {
                    return "正常";
                }
                else
                {
                    return "报警";
                }
            }
        }
        public string ZXSWZT
        {
            get
            {
                if (ZXSWDXBJ == "正常" && ZXSWSXBJ == "正常" && ZXSWXXBJ == "正常")
                {
                    return "正常";
                }
                else
                {
                    return "报警";
                }
            }
        }
        public string ZSDCDYZT
        {
            get
            {
                // Every value below 10 is also below 11.5, so this is "报警" exactly when ZSDCDY <
                // 11.5.
                if (ZSDCDYDBJ == "正常" && ZSDCDYGDBJ == "正常")
                {
                    return "正常";
                }
                else
                {
                    return "报警";
                }
            }
        }
        public string ZXDCDYZT
        {
            get
            {
                if (ZXDCDYDBJ == "正常" && ZXDCDYGDBJ == "正常")
                {
                    return "正常";
                }
                else
                {
                    return "报警";
                }
            }
        }
        /// <summary>
        /// Resets only the counters and flag; values and times stay, so the next save repeats a
        /// side that had no new reading.
        /// </summary>
        public void Init()
        {
            _zsswFlag = 0;
            _zxswFlag = 0;
            _saveFlag = false;
        }

        /// <summary>
        /// Read-only; set through the level setters and cleared by Init.
        /// </summary>
        public bool SaveFlag
        {
            get
            {
                return _saveFlag;
            }
        }
    }
}
