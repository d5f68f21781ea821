/*
 * Selections are stored as public booleans, each tied to one mask bit, and the frame size is
 * summed as they are decoded or encoded. The constructor stores the version, unit and
 * PolecenieModuly, then decodes the starting mask through UstawMaske. Rozmiar calls PobierzMaske,
 * which clears maska and rebuilds it from the current flags, so direct edits to the flags show up
 * in both the mask and the size. Version 0 uses a short fixed layout, version 4 and up can switch
 * on larger register sizes, and version 5 and up let bit 0x2 pick the base size.
 */
using System;

namespace DalvoVex
{
	/// <summary>
	/// Holds one on/off flag per reading a heat meter reports, and converts them to and from a
	/// 64-bit mask. Each method also recomputes the reply frame size in wielkosc, so the flags,
	/// maska and wielkosc must be kept in step. Size terms depend on the command version, on
	/// whether jednostkaEn is exactly "cal", and on the extended mode (trybRozszerzony).
	/// </summary>
	public class Mbus
	{
		/// <summary>
		/// Each flag from here through KodBledPrzet2 maps to one mask bit in the order the methods
		/// test them, from 0x1 for NrFabryczny up to 0x8000000000, with 0x2 skipped because it
		/// belongs to KodBledu. Assigning a flag directly leaves maska and wielkosc stale until
		/// Rozmiar or PobierzMaske runs.
		/// </summary>
		public bool NrFabryczny;
		public bool DataGodzTypF;
		public bool DataTypG;
		public bool CzasPracy;
		public bool CzasPracyBlad;
		public bool EnRejDod;
		public bool EnTar1;
		public bool EnTar2;
		public bool ObjRejDod;
		public bool ObjTar1;
		public bool ObjTar2;
		public bool Wdx;
		public bool PrzeplChwil;
		public bool MoChwil;
		public bool TempZas;
		public bool TemPow;
		public bool TempRozb;
		public bool TempRoz;
		public bool TestMetr;
		public bool TempZaSrDob;
		public bool TemPowSrDob;
		public bool PrzeplSrDob;
		public bool PrzeplMaxMies;
		public bool MocMaxMies;
		public bool EnData;
		public bool EnDoData;
		public bool EnTar1Data;
		public bool EnTar2Data;
		public bool ObjData;
		public bool WdxData;
		public bool ObjPrzet2;
		public bool ObjMas;
		public bool ObjMasPrzet2;
		public bool RozObjMas;
		public bool RozObj;
		public bool PrzepChwilPrzet2;
		public bool RozPrzep;
		public bool KodBledPrzet2;
		/// <summary>
		/// Set by the version 1 and up branch of UstawMaske from bit 63 of the incoming mask, and
		/// only when PolecenieModuly is true and the version is at least 4; otherwise that branch
		/// forces it to false. PobierzMaske reads it as stored to decide the extended mode.
		/// </summary>
		public bool SamsonZgodny;
		/// <summary>
		/// Set only by the constructor in this class; it is one of three conditions for the
		/// extended mode, together with a version of at least 4 and SamsonZgodny.
		/// </summary>
		public bool PolecenieModuly;
		/// <summary>
		/// Decoded from bit 0x2 and counted only when the stored version is 5 or more, where it
		/// raises the base size from 6 to 11. Below version 5 neither method reads or writes it.
		/// </summary>
		public bool KodBledu;
		/// <summary>
		/// Compared with "cal" by exact, case-sensitive string equality. Any other value, null
		/// included, takes the smaller size terms, for example 8 instead of 14 in the base and 9
		/// instead of 15 per energy register.
		/// </summary>
		internal string jednostkaEn;
		/// <summary>
		/// Holds the raw value passed to UstawMaske until PobierzMaske clears it and rebuilds it
		/// from the flags. Bits with no flag, or bits the current version ignores, are gone after
		/// the first Rozmiar call.
		/// </summary>
		public UInt64 maska;
		/// <summary>
		/// Summed term by term; it means something only after UstawMaske or PobierzMaske has run,
		/// and the constructor makes sure one of them has.
		/// </summary>
		private int wielkosc;

		/// <summary>
		/// True only for a version of exactly 4; versions 5 and up give false here and true from
		/// Samson2 instead.
		/// </summary>
		public bool Samson
		{
			get
			{
				if (wersjaRozkazu == wersjaSamson)
					return true;
				else
					return false;
			}
		}
		/// <summary>
		/// Reads the stored field, not the version argument passed to PobierzMaske or UstawMaske,
		/// so a call with a different version still uses the constructor's version for the base
		/// size and for KodBledu.
		/// </summary>
		public bool Samson2
		{
			get
			{
				return wersjaRozkazu >= 5;
			}
		}

		/// <summary>
		/// Minimum version for the extended mode: trybRozszerzony and SamsonZgodny both require
		/// wersjaRozkazu to be at least this value.
		/// </summary>
		private readonly byte wersjaSamson = 4;
		private int wersjaRozkazu = 0;
		/// <summary>
		/// The version, unit and PolecenieModuly are stored before UstawMaske runs because decoding
		/// reads all three, Samson2 through the field. Calling it earlier would decode with Samson2
		/// false, jednostkaEn null and the extended mode off.
		/// </summary>
		public Mbus(UInt64 mask, string jednEn, int wersjaRozkazu, bool polecenieModuly)
		{
			this.wersjaRozkazu = wersjaRozkazu;
			jednostkaEn = jednEn;
			PolecenieModuly = polecenieModuly;
			UstawMaske(mask, wersjaRozkazu);
		}
		/// <summary>
		/// Recomputes instead of returning a cached value: PobierzMaske runs with the stored
		/// version and overwrites maska from the current flags as a side effect. Example: version
		/// 0, unit other than "cal", only NrFabryczny set gives 11 + 8 + 6 = 25.
		/// </summary>
		public int Rozmiar
		{
			get
			{
				PobierzMaske(wersjaRozkazu);
				return wielkosc;
			}
		}

		/// <summary>
		/// A fixed bound of 240 for callers; neither method in this class limits wielkosc to it.
		/// </summary>
		public static int RozmiarMax
		{
			get
			{
				return 240;
			}
		}
		/// <summary>
		/// Decodes the constant with the stored version, so the flags, maska and wielkosc it
		/// produces also depend on PolecenieModuly and jednostkaEn.
		/// </summary>
		public void UstawMaskeDomyslna()
		{
			UstawMaske(917493, wersjaRozkazu);
		}

		/// <summary>
		/// Starts from zero and adds each set flag's bit once, so += acts as a bitwise OR. The
		/// argument picks the branch and the extended mode, while the Samson2 test inside reads the
		/// stored field; Rozmiar passes the field, so there the two agree. Returns the rebuilt mask
		/// and leaves the matching size in wielkosc.
		/// </summary>
		public UInt64 PobierzMaske(int wersjaRozkazu)
		{
			maska = 0;

			// Version 0 and negative versions take the else branch, which has no extended mode, no
			// KodBledu and no bits above 0x40000000.
			if (wersjaRozkazu >= 1)
			{
				// Base size is 6 at version 5 and up without KodBledu, and 11 in every other case;
				// bit 0x2 is emitted only inside this version 5 test.
				if (Samson2)
				{
					if (KodBledu)
					{
						wielkosc = 11;
						maska += 0x2;
					}
					else
						wielkosc = 6;//2+1+3
				}
				else
					wielkosc = 11;//6+1+4

				// The unit term is added once whatever flags are set, so with no flags the size is
				// 6 + 8 = 14 at version 5 without KodBledu, or 11 + 14 = 25 at version 1 with
				// "cal".
				if (jednostkaEn == "cal")
					wielkosc += 14;//2(Bx)+7(BE)+4(HC)+1(JL)
				else
					wielkosc += 8;
				if (NrFabryczny)
				{
					maska += 0x1;//1
					wielkosc += 6;
				}
				if (DataGodzTypF)
				{
					maska += 0x4;
					wielkosc += 6;
				}
				if (DataTypG)
				{
					maska += 0x8;
					wielkosc += 4;
				}
				if (CzasPracy)
				{
					maska += 0x10;
					wielkosc += 5;
				}
				if (CzasPracyBlad)
				{
					maska += 0x20;
					wielkosc += 5;
				}
				// Unlike UstawMaske, this uses SamsonZgodny as already stored and does not look at
				// bit 63, so the extended mode holds here only if an earlier UstawMaske or a
				// direct assignment set it. It changes five terms: EnRejDod, ObjRejDod and
				// EnDoData grow by 2, while Wdx and WdxData take the tariff-dependent size.
				bool trybRozszerzony = PolecenieModuly && wersjaRozkazu >= wersjaSamson && SamsonZgodny;
				if (EnRejDod)
				{
					maska += 0x40;
					if (!trybRozszerzony)
					{
						if (jednostkaEn == "cal")
							wielkosc += 15;
						else
							wielkosc += 9;
					}
					else
					{
						if (jednostkaEn == "cal")
							wielkosc += 17;
						else
							wielkosc += 11;
					}
				}
				if (EnTar1)
				{
					maska += 0x80;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				if (EnTar2)
				{
					maska += 0x100;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				if (ObjRejDod)
				{
					maska += 0x200;
					if (!trybRozszerzony)
						wielkosc += 7;
					else
						wielkosc += 9;
				}
				if (ObjTar1)
				{
					maska += 0x400;
					wielkosc += 7;
				}
				if (ObjTar2)
				{
					maska += 0x800;
					wielkosc += 7;
				}
				// A tariff counts as active when its energy, volume or dated-energy flag is set.
				// All three are fields, so where they are tested relative to this line does not
				// matter here, unlike in UstawMaske.
				bool taryfa1Aktywna = (EnTar1 || ObjTar1) || EnTar1Data;
				bool taryfa2Aktywna = (EnTar2 || ObjTar2) || EnTar2Data;
				if (Wdx)
				{
					maska += 0x1000;
					// In extended mode Wdx costs between 29 and 32 instead of 34: 15, plus 8 or 7
					// for tariff 1, plus 9 or 7 for tariff 2. Example: EnTar1 set and tariff 2
					// idle gives 15 + 8 + 7 = 30.
					if (!trybRozszerzony)
						wielkosc += 34;
					else
					{
						wielkosc += 15;//4(Tf)+3(Dx)+2(Rx)+1(PS)+2(FZ)+3(OPL)
						if (taryfa1Aktywna)
							wielkosc += 8;
						else//trybRozszerzony and !taryfa1Aktywna
							wielkosc += 7;
						if (taryfa2Aktywna)
							wielkosc += 9;
						else//trybRozszerzony and !taryfa2Aktywna
							wielkosc += 7;
					}
				}
				if (PrzeplChwil)
				{
					maska += 0x2000;
					wielkosc += 5;
				}
				if (MoChwil)
				{
					maska += 0x4000;
					wielkosc += 5;
				}
				if (TempZas)
				{
					maska += 0x8000;
					wielkosc += 4;
				}
				if (TemPow)
				{
					maska += 0x10000;
					wielkosc += 4;
				}
				if (TempRozb)
				{
					maska += 0x20000;
					wielkosc += 4;
				}
				if (TempRoz)
				{
					maska += 0x40000;
					wielkosc += 4;
				}
				if (TestMetr)
				{
					maska += 0x80000;
					wielkosc += 6;
				}

				if (TempZaSrDob)
				{
					maska += 0x100000;
					wielkosc += 4;
				}
				if (TemPowSrDob)
				{
					maska += 0x200000;
					wielkosc += 4;
				}
				if (PrzeplSrDob)
				{
					maska += 0x400000;
					wielkosc += 5;
				}
				// One shared 4 covers the whole group of daily averages, not one per flag.
				// Example: TempZaSrDob and PrzeplSrDob give 4 + 5 + 4 = 13.
				if (TempZaSrDob || TemPowSrDob || PrzeplSrDob)
					wielkosc += 4;
				if (PrzeplMaxMies)
				{
					maska += 0x800000;
					wielkosc += 6;
				}
				if (MocMaxMies)
				{
					maska += 0x1000000;
					wielkosc += 6;
				}
				// A single shared 5 also covers the monthly maxima: both set give 6 + 6 + 5 = 17,
				// one alone gives 11.
				if (PrzeplMaxMies || MocMaxMies)
					wielkosc += 5;
				if (EnData)
				{
					maska += 0x2000000;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				if (EnDoData)
				{
					maska += 0x4000000;
					if (!trybRozszerzony)
					{
						if (jednostkaEn == "cal")
							wielkosc += 15;
						else
							wielkosc += 9;
					}
					else
					{
						if (jednostkaEn == "cal")
							wielkosc += 17;
						else
							wielkosc += 11;
					}
				}
				if (EnTar1Data)
				{
					maska += 0x8000000;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				if (EnTar2Data)
				{
					maska += 0x10000000;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				if (ObjData)
				{
					maska += 0x20000000;
					wielkosc += 7;
				}
				if (WdxData)
				{
					maska += 0x40000000;
					if (!trybRozszerzony)
						wielkosc += 34;
					else
					{
						wielkosc += 15;//4(Tf)+3(Dx)+2(Rx)+1(PS)+2(FZ)+3(OPL)
						if (taryfa1Aktywna)
							wielkosc += 8;
						else//trybRozszerzony and !taryfa1Aktywna
							wielkosc += 7;
						if (taryfa2Aktywna)
							wielkosc += 9;
						else//trybRozszerzony and !taryfa2Aktywna
							wielkosc += 7;
					}
				}
				// Bits 0x100000000 through 0x8000000000 are produced only in this version 1 and up
				// branch. The version 0 branch neither reads nor encodes these eight flags.
				if (ObjPrzet2)
				{
					maska += 0x100000000;
					wielkosc += 9;
				}
				if (ObjMas)
				{
					maska += 0x200000000;
					wielkosc += 5;
				}
				if (ObjMasPrzet2)
				{
					maska += 0x400000000;
					wielkosc += 9;
				}
				if (RozObjMas)
				{
					maska += 0x800000000;
					wielkosc += 9;
				}
				if (RozObj)
				{
					maska += 0x1000000000;
					wielkosc += 9;
				}
				if (PrzepChwilPrzet2)
				{
					maska += 0x2000000000;
					wielkosc += 8;
				}
				if (RozPrzep)
				{
					maska += 0x4000000000;
					wielkosc += 8;
				}
				if (KodBledPrzet2)
				{
					maska += 0x8000000000;
					wielkosc += 8;
				}
				// Bit 63 is written back only while trybRozszerzony holds. With modules not commanded
				// or version below 4 it is dropped, even if it was set in the mask passed to UstawMaske.
				if (trybRozszerzony)
					maska += 0x8000000000000000;

				// A shared 5 is added once when any of the six dated registers is present, in the
				// same way as the shared terms for daily averages and monthly maxima.
				if (EnData || EnDoData || EnTar1Data || EnTar2Data || ObjData || WdxData)
				{
					wielkosc += 5;
				}}
			else
			{
				// Fixed layout: the base is always 11, Wdx and WdxData each cost 34, and EnRejDod,
				// ObjRejDod and EnDoData keep their smaller sizes. KodBledu, SamsonZgodny and the
				// flags for bits 0x100000000 and up are neither read nor encoded.
				wielkosc = 11;//6+1+4

				if (jednostkaEn == "cal")
					wielkosc += 14;//2(Bx)+7(BE)+4(HC)+1(JL)
				else
					wielkosc += 8;
				if (NrFabryczny)
				{
					maska += 0x1;
					wielkosc += 6;
				}
				if (DataGodzTypF)
				{
					maska += 0x4;
					wielkosc += 6;
				}
				if (DataTypG)
				{
					maska += 0x8;
					wielkosc += 4;
				}
				if (CzasPracy)
				{
					maska += 0x10;
					wielkosc += 5;
				}
				if (CzasPracyBlad)
				{
					maska += 0x20;
					wielkosc += 5;
				}
				if (EnRejDod)
				{
					maska += 0x40;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				if (EnTar1)
				{
					maska += 0x80;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				if (EnTar2)
				{
					maska += 0x100;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				if (ObjRejDod)
				{
					maska += 0x200;
					wielkosc += 7;
				}
				if (ObjTar1)
				{
					maska += 0x400;
					wielkosc += 7;
				}
				if (ObjTar2)
				{
					maska += 0x800;
					wielkosc += 7;
				}
				if (Wdx)
				{
					maska += 0x1000;
					wielkosc += 34;
				}
				if (PrzeplChwil)
				{
					maska += 0x2000;
					wielkosc += 5;
				}
				if (MoChwil)
				{
					maska += 0x4000;
					wielkosc += 5;
				}
				if (TempZas)
				{
					maska += 0x8000;
					wielkosc += 4;
				}
				if (TemPow)
				{
					maska += 0x10000;
					wielkosc += 4;
				}
				if (TempRozb)
				{
					maska += 0x20000;
					wielkosc += 4;
				}
				if (TempRoz)
				{
					maska += 0x40000;
					wielkosc += 4;
				}
				if (TestMetr)
				{
					maska += 0x80000;
					wielkosc += 6;
				}

				if (TempZaSrDob)
				{
					maska += 0x100000;
					wielkosc += 4;
				}
				if (TemPowSrDob)
				{
					maska += 0x200000;
					wielkosc += 4;
				}
				if (PrzeplSrDob)
				{
					maska += 0x400000;
					wielkosc += 5;
				}
				if (TempZaSrDob || TemPowSrDob || PrzeplSrDob)
					wielkosc += 4;
				if (PrzeplMaxMies)
				{
					maska += 0x800000;
					wielkosc += 6;
				}
				if (MocMaxMies)
				{
					maska += 0x1000000;
					wielkosc += 6;
				}
				if (PrzeplMaxMies || MocMaxMies)
					wielkosc += 5;
				if (EnData)
				{
					maska += 0x2000000;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				if (EnDoData)
				{
					maska += 0x4000000;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				if (EnTar1Data)
				{
					maska += 0x8000000;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				if (EnTar2Data)
				{
					maska += 0x10000000;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				if (ObjData)
				{
					maska += 0x20000000;
					wielkosc += 7;
				}
				if (WdxData)
				{
					maska += 0x40000000;
					wielkosc += 34;
				}
				// The six dated registers share one extra 5 here too. A version 0 mask with only
				// EnData and ObjData and a unit other than "cal" sizes to 11 + 8 + 9 + 7 + 5 = 40.
				if (EnData || EnDoData || EnTar1Data || EnTar2Data || ObjData || WdxData)
					wielkosc += 5;
			}


			// In the version 0 branch the returned mask never contains 0x2 or bit 63.
			return maska;
		}
		/// <summary>
		/// Stores the mask as given, then sets each flag from its bit and sums the size in the same
		/// pass. Apart from the mask it needs only jednostkaEn, PolecenieModuly and the stored
		/// version behind Samson2. The argument picks the branch and the extended mode.
		/// </summary>
		public void UstawMaske(UInt64 m, int wersjaRozkazu)
		{
			// Stored unchanged even where bits are ignored below, so maska can keep bits that have
			// no flag until the next PobierzMaske call.
			maska = m;

			if (wersjaRozkazu >= 1)
			{
                #region Samson2
                // At version 5 and up, bit 0x2 sets KodBledu and the base size. Versions 1 to 4
                // use 11 and leave KodBledu as it was.
                if (Samson2)
				{
					//wielkosc ramki w parametrach
					if ((m & 0x2) != 0)
					{
						KodBledu = true;
						wielkosc = 11;//6+1+4
					}
					else
					{
						KodBledu = false;
						wielkosc = 6;//2+1+3
					}
				}
				else
					wielkosc = 11;//6+1+4

				if (jednostkaEn == "cal")
					wielkosc += 14;//2(Bx)+7(BE)+4(HC)+1(JL)
				else
					wielkosc += 8;
				if ((m & 0x1) != 0)
				{
					NrFabryczny = true;
					wielkosc += 6;
				}
				else
					NrFabryczny = false;
				if ((m & 0x4) != 0)
				{
					DataGodzTypF = true;
					wielkosc += 6;
				}
				else
					DataGodzTypF = false;
				if ((m & 0x8) != 0)
				{
					DataTypG = true;
					wielkosc += 4;
				}
				else
					DataTypG = false;
				if ((m & 0x10) != 0)
				{
					CzasPracy = true;
					wielkosc += 5;
				}
				else
					CzasPracy = false;
				if ((m & 0x20) != 0)
				{
					CzasPracyBlad = true;
					wielkosc += 5;
				}
				else
					CzasPracyBlad = false;
                // SamsonZgodny must be decided before trybRozszerzony and before any size term that
                // reads trybRozszerzony.
                if (PolecenieModuly && wersjaRozkazu >= wersjaSamson && (maska & 0x8000000000000000) != 0)
					SamsonZgodny = true;
				else
					SamsonZgodny = false;
				// SamsonZgodny was just set from these same conditions, so this equals the bit 63
				// test above. A mask with bit 63 set at version 3 therefore decodes without the
				// extended sizes, and SamsonZgodny ends false.
				bool trybRozszerzony = PolecenieModuly && wersjaRozkazu >= wersjaSamson && SamsonZgodny;
                if ((m & 0x40) != 0)
				{
					EnRejDod = true;
					if (trybRozszerzony)
					{
						if (jednostkaEn == "cal")
							wielkosc += 17;
						else
							wielkosc += 11;
					}
					else
					{
						if (jednostkaEn == "cal")
							wielkosc += 15;
						else
							wielkosc += 9;
					}
				}
				else
					EnRejDod = false;
				if ((m & 0x80) != 0)
				{
					EnTar1 = true;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				else
					EnTar1 = false;
				if ((m & 0x100) != 0)
				{
					EnTar2 = true;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				else
					EnTar2 = false;
				if ((m & 0x200) != 0)
				{
					ObjRejDod = true;
					if (trybRozszerzony)
						wielkosc += 9;
					else
						wielkosc += 7;
				}
				else
					ObjRejDod = false;
				if ((m & 0x400) != 0)
				{
					ObjTar1 = true;
					wielkosc += 7;
				}
				else
					ObjTar1 = false;
				if ((m & 0x800) != 0)
				{
					ObjTar2 = true;
					wielkosc += 7;
				}
				else
					ObjTar2 = false;
				// The tariff-dated bits are decoded ahead of their place in bit order because taryfa1Aktywna
				// and taryfa2Aktywna below need EnTar1Data and EnTar2Data. Moving them after Wdx would size
				// Wdx from stale flags.
				if ((m & 0x8000000) != 0)
				{
					EnTar1Data = true;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				else
					EnTar1Data = false;
				if ((m & 0x10000000) != 0)
				{
					EnTar2Data = true;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				else
					EnTar2Data = false;
				bool taryfa1Aktywna = (EnTar1 || ObjTar1) || EnTar1Data;
				bool taryfa2Aktywna = (EnTar2 || ObjTar2) || EnTar2Data;
				// Example in extended mode with EnTar2Data set and no tariff 1 flag: 15 + 7 + 9 =
				// 31 instead of 34.
				if ((m & 0x1000) != 0)
				{
					Wdx = true;
					if (trybRozszerzony)
					{
						wielkosc += 15;//4(Tf)+3(Dx)+2(Rx)+1(PS)+2(FZ)+3(OPL)
						if (taryfa1Aktywna)
							wielkosc += 8;
						else//trybRozszerzony and !taryfa1Aktywna
							wielkosc += 7;
						if (taryfa2Aktywna)
							wielkosc += 9;
						else//trybRozszerzony and !taryfa2Aktywna
							wielkosc += 7;
					}
					else
						wielkosc += 34;
				}
				else
				{
					Wdx = false;
				}
				if ((m & 0x2000) != 0)
				{
					PrzeplChwil = true;
					wielkosc += 5;
				}
				else
					PrzeplChwil = false;
				if ((m & 0x4000) != 0)
				{
					MoChwil = true;
					wielkosc += 5;
				}
				else
					MoChwil = false;
				if ((m & 0x8000) != 0)
				{
					TempZas = true;
					wielkosc += 4;
				}
				else
					TempZas = false;
				if ((m & 0x10000) != 0)
				{
					TemPow = true;
					wielkosc += 4;
				}
				else
					TemPow = false;
				if ((m & 0x20000) != 0)
				{
					TempRozb = true;
					wielkosc += 4;
				}
				else
					TempRozb = false;
				if ((m & 0x40000) != 0)
				{
					TempRoz = true;
					wielkosc += 4;
				}
				else
					TempRoz = false;
				if ((m & 0x80000) != 0)
				{
					TestMetr = true;
					wielkosc += 6;
				}
				else
					TestMetr = false;

				if ((m & 0x100000) != 0)
				{
					TempZaSrDob = true;
					wielkosc += 4;
				}
				else
					TempZaSrDob = false;
				if ((m & 0x200000) != 0)
				{
					TemPowSrDob = true;
					wielkosc += 4;
				}
				else
					TemPowSrDob = false;
				if ((m & 0x400000) != 0)
				{
					PrzeplSrDob = true;
					wielkosc += 5;
				}
				else
					PrzeplSrDob = false;
				// The shared 4 for daily averages is tested after all three flags are decoded, so
				// it is counted once whichever of them are set.
				if (TempZaSrDob || TemPowSrDob || PrzeplSrDob)
					wielkosc += 4;
				if ((m & 0x800000) != 0)
				{
					PrzeplMaxMies = true;
					wielkosc += 6;
				}
				else
					PrzeplMaxMies = false;
				if ((m & 0x1000000) != 0)
				{
					MocMaxMies = true;
					wielkosc += 6;
				}
				else
					MocMaxMies = false;
				if (PrzeplMaxMies || MocMaxMies)
					wielkosc += 5;
				if ((m & 0x2000000) != 0)
				{
					EnData = true;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				else
					EnData = false;
				// In extended mode EnDoData grows by 2, the same step as EnRejDod: 11 or 17
				// instead of 9 or 15.
				if ((m & 0x4000000) != 0)
				{
					EnDoData = true;
					if (trybRozszerzony)
					{
						if (jednostkaEn == "cal")
							wielkosc += 17;
						else
							wielkosc += 11;
					}
					else
					{
						if (jednostkaEn == "cal")
							wielkosc += 15;
						else
							wielkosc += 9;
					}
				}
				else
					EnDoData = false;
				if ((m & 0x20000000) != 0)
				{
					ObjData = true;
					wielkosc += 7;
				}
				else
					ObjData = false;
				// Uses the same taryfa1Aktywna and taryfa2Aktywna as Wdx, so for a given mask Wdx
				// and WdxData get equal extended sizes.
				if ((m & 0x40000000) != 0)
				{
					WdxData = true;
					if (trybRozszerzony)
					{
						wielkosc += 15;//4(Tf)+3(Dx)+2(Rx)+1(PS)+2(FZ)+3(OPL)
						if (taryfa1Aktywna)
							wielkosc += 8;
						else//trybRozszerzony and !taryfa1Aktywna
							wielkosc += 7;
						if (taryfa2Aktywna)
							wielkosc += 9;
						else//trybRozszerzony and !taryfa2Aktywna
							wielkosc += 7;
					}
					else
						wielkosc += 34;
				}
				else
					WdxData = false;
				// The eight flags from here on are decoded only in this branch; a version 0 call
				// leaves them with whatever values they already had.
				if ((m & 0x100000000) != 0)
				{
					ObjPrzet2 = true;
					wielkosc += 9;
				}
				else
					ObjPrzet2 = false;
				if ((m & 0x200000000) != 0)
				{
					ObjMas = true;
					wielkosc += 5;
				}
				else
					ObjMas = false;
				if ((m & 0x400000000) != 0)
				{
					ObjMasPrzet2 = true;
					wielkosc += 9;
				}
				else
					ObjMasPrzet2 = false;
				if ((m & 0x800000000) != 0)
				{
					RozObjMas = true;
					wielkosc += 9;
				}
				else
					RozObjMas = false;
				if ((m & 0x1000000000) != 0)
				{
					RozObj = true;
					wielkosc += 9;
				}
				else
					RozObj = false;
				if ((m & 0x2000000000) != 0)
				{
					PrzepChwilPrzet2 = true;
					wielkosc += 8;
				}
				else
					PrzepChwilPrzet2 = false;
				if ((m & 0x4000000000) != 0)
				{
					RozPrzep = true;
					wielkosc += 8;
				}
				else
					RozPrzep = false;
				if ((m & 0x8000000000) != 0)
				{
					KodBledPrzet2 = true;
					wielkosc += 8;
				}
				else
					KodBledPrzet2 = false;
				// Tested after EnTar1Data and EnTar2Data were decoded early and the rest in order,
				// so all six dated flags are current at this point.
				if (EnData || EnDoData || EnTar1Data || EnTar2Data || ObjData || WdxData)
				{
					wielkosc += 5;
				}
				#endregion
			}
			else
			{
				// Version 0 decoding sets only the flags for bits 0x1 through 0x40000000.
				// KodBledu, SamsonZgodny and the eight high-bit flags keep their earlier values,
				// so a later PobierzMaske called with a higher version counts them as they stand.
				wielkosc = 11;//6+1+4

				if (jednostkaEn == "cal")
					wielkosc += 14;//2(Bx)+7(BE)+4(HC)+1(JL)
				else
					wielkosc += 8;
				if ((m & 0x1) != 0)
				{
					NrFabryczny = true;
					wielkosc += 6;
				}
				else
					NrFabryczny = false;
				if ((m & 0x4) != 0)
				{
					DataGodzTypF = true;
					wielkosc += 6;
				}
				else
					DataGodzTypF = false;
				if ((m & 0x8) != 0)
				{
					DataTypG = true;
					wielkosc += 4;
				}
				else
					DataTypG = false;
				if ((m & 0x10) != 0)
				{
					CzasPracy = true;
					wielkosc += 5;
				}
				else
					CzasPracy = false;
				if ((m & 0x20) != 0)
				{
					CzasPracyBlad = true;
					wielkosc += 5;
				}
				else
					CzasPracyBlad = false;
				if ((m & 0x40) != 0)
				{
					EnRejDod = true;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				else
					EnRejDod = false;
				if ((m & 0x80) != 0)
				{
					EnTar1 = true;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				else
					EnTar1 = false;
				if ((m & 0x100) != 0)
				{
					EnTar2 = true;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				else
					EnTar2 = false;
				if ((m & 0x200) != 0)
				{
					ObjRejDod = true;
					wielkosc += 7;
				}
				else
					ObjRejDod = false;
				if ((m & 0x400) != 0)
				{
					ObjTar1 = true;
					wielkosc += 7;
				}
				else
					ObjTar1 = false;
				if ((m & 0x800) != 0)
				{
					ObjTar2 = true;
					wielkosc += 7;
				}
				else
					ObjTar2 = false;
				// Wdx has a single size of 34 here, whatever the tariff flags.
				if ((m & 0x1000) != 0)
				{
					Wdx = true;
					wielkosc += 34;
				}
				else
				{
					Wdx = false;
				}
				if ((m & 0x2000) != 0)
				{
					PrzeplChwil = true;
					wielkosc += 5;
				}
				else
					PrzeplChwil = false;
				if ((m & 0x4000) != 0)
				{
					MoChwil = true;
					wielkosc += 5;
				}
				else
					MoChwil = false;
				if ((m & 0x8000) != 0)
				{
					TempZas = true;
					wielkosc += 4;
				}
				else
					TempZas = false;
				if ((m & 0x10000) != 0)
				{
					TemPow = true;
					wielkosc += 4;
				}
				else
					TemPow = false;
				if ((m & 0x20000) != 0)
				{
					TempRozb = true;
					wielkosc += 4;
				}
				else
					TempRozb = false;
				if ((m & 0x40000) != 0)
				{
					TempRoz = true;
					wielkosc += 4;
				}
				else
					TempRoz = false;
				if ((m & 0x80000) != 0)
				{
					TestMetr = true;
					wielkosc += 6;
				}
				else
					TestMetr = false;

				if ((m & 0x100000) != 0)
				{
					TempZaSrDob = true;
					wielkosc += 4;
				}
				else
					TempZaSrDob = false;
				if ((m & 0x200000) != 0)
				{
					TemPowSrDob = true;
					wielkosc += 4;
				}
				else
					TemPowSrDob = false;
				if ((m & 0x400000) != 0)
				{
					PrzeplSrDob = true;
					wielkosc += 5;
				}
				else
					PrzeplSrDob = false;
				if (TempZaSrDob || TemPowSrDob || PrzeplSrDob)
					wielkosc += 4;
				if ((m & 0x800000) != 0)
				{
					PrzeplMaxMies = true;
					wielkosc += 6;
				}
				else
					PrzeplMaxMies = false;
				if ((m & 0x1000000) != 0)
				{
					MocMaxMies = true;
					wielkosc += 6;
				}
				else
					MocMaxMies = false;
				if (PrzeplMaxMies || MocMaxMies)
					wielkosc += 5;
				if ((m & 0x2000000) != 0)
				{
					EnData = true;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				else
					EnData = false;
				if ((m & 0x4000000) != 0)
				{
					EnDoData = true;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				else
					EnDoData = false;
				// Here EnTar1Data and EnTar2Data are decoded in plain bit order because no size
				// term in this branch depends on them.
				if ((m & 0x8000000) != 0)
				{
					EnTar1Data = true;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				else
					EnTar1Data = false;
				if ((m & 0x10000000) != 0)
				{
					EnTar2Data = true;
					if (jednostkaEn == "cal")
						wielkosc += 15;
					else
						wielkosc += 9;
				}
				else
					EnTar2Data = false;
				if ((m & 0x20000000) != 0)
				{
					ObjData = true;
					wielkosc += 7;
				}
				else
					ObjData = false;
				if ((m & 0x40000000) != 0)
				{
					WdxData = true;
					wielkosc += 34;
				}
				else
					WdxData = false;
				// Example: a mask of 0x40000000 alone with unit "cal" sizes to 11 + 14 + 34 + 5 =
				// 64.
				if (EnData || EnDoData || EnTar1Data || EnTar2Data || ObjData || WdxData)
					wielkosc += 5;
			}
		}
	}
}
