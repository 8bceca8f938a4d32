/*
 * Lets a component carry a list of Property values, an int-backed enum whose named values run
 * without gaps from 0 to 26.
 */
using UnityEngine;

public class SlotObject : MonoBehaviour
{
	public enum Property : int
	{
		Scaffale = 0,
		MobileAlto = 1,
		Culla = 2,
		Pavimento = 3,
		Pareti = 4,
		Armadio = 5,
		Singolo = 6,
		Doppio = 7,
		Triplo = 8,
		Quadruplo = 9,
		Bocca = 10,
		Tent = 11,
		Carillon = 12,
		Pillow = 13,
		CullaInterna = 14,
		Quilt = 15,
		Tetto = 16,
		CullaBordo = 17,
		GruppoGiochi1 = 18,
		Gioco1 = 19,
		Gioco2 = 20,
		Gioco3 = 21,
		Gioco4 = 22,
		Gioco5 = 23,
		Gioco6 = 24,
		Gioco7 = 25,
		Gioco8 = 26
	}

	public Property[] properties;
}
