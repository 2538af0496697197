/*
 * Lazily builds and caches a fixed list of in-game tutorial entries, one per listed tutorial ID,
 * each constructed with true as its second argument. The first read of Datas fills the list, and
 * every later read returns that same list object.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngameTutorialDatas
{
    static List<IngameTutorial> _datas = null;

    public static List<IngameTutorial> Datas
    {
        get
        {
            // The list is built only on first access. Because the same instance is always
            // returned, any change a caller makes to it is seen by every later caller.
            if (_datas == null)
            {
                _datas = new List<IngameTutorial>();
                // Entries are added in this order, so callers that index the list or walk it in
                // sequence see selectControl_and_killZombies first and turretMode last.
                _datas.Add( new IngameTutorial
                            (    IngameTutorial.eTutorialId.selectControl_and_killZombies,
                                true
                            )
                          );

                _datas.Add( new IngameTutorial
                          (    IngameTutorial.eTutorialId.beastmode,
                              true
                          )
                        );

                _datas.Add( new IngameTutorial
                          (    IngameTutorial.eTutorialId.beastmode2,
                              true
                          )
                        );

                _datas.Add( new IngameTutorial
                        (   IngameTutorial.eTutorialId.useWeapon,
                            true
                        )
                    );

                _datas.Add( new IngameTutorial
                        (   IngameTutorial.eTutorialId.jumper,
                            true
                        )
                    );

                _datas.Add( new IngameTutorial
                        (   IngameTutorial.eTutorialId.fatZombie,
                            true
                        )
                    );

                _datas.Add( new IngameTutorial
                        (   IngameTutorial.eTutorialId.combo,
                            true
                        )
                    );

                _datas.Add( new IngameTutorial
                        (   IngameTutorial.eTutorialId.turretMode,
                            true
                        )
                    );
            }

            return _datas;
        }
    }
}
