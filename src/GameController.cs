/*
 * Singleton that holds a Player reference; its Start calls an empty Awakener.
 */
using UnityEngine;
    public class GameController : Singleton<GameController>
    {
        public GameObject Player;
        private void Start()
        {
            Awakener();
        }
        private void Awakener()
        {

        }
    }
