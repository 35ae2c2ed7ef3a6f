/*
 * Builds one rectangular room from a seed and places its ground colors, obstacles, surrounding
 * walls, entry and exit doors, stones, an optional secret room, the pathfinding grid and enemies.
 * Tile coordinates are shuffled with the seed into queues that GetRandomCoord cycles through, so
 * the same seed and settings give the same layout. An obstacle is kept only if a flood fill from
 * the start still reaches the end and every open tile; CheckCorners then opens diagonal-only gaps.
 * CoordToPos turns grid coordinates into world positions using offset and xOffset, and
 * GetRandomOpenTile uses the open-tile queue to place things after generation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapGenerator2 : MonoBehaviour {
    public int seed;
    public Vector2 mapSize;
    public float tileSize;
    public Transform A;
    [Range(0,1)]
    public float tilePercentSize;
    [Range(0, 1)]
    public float obstaclePercent;
    public int randomCoordAmount = 25;

    public Transform obstaclePrefab;
    public Transform doorPrefab;
    public Transform specialItem;
    public Transform stone;

    public Main main;
    List<Coord> tileCoords;
    List<Coord> openTileCoords;
    Queue<Coord> shuffledOpenTileCoords;
    Queue<Coord> shuffledTileCoords;
    [HideInInspector]
    public Spawner spawner;
    Vector3 offset;
    Coord startPos;
    Coord endPos;
    int xOffset;
    [HideInInspector]
    public Transform mapHolder;
    [Range(0, 1)]
    public float chanceForSecretRoom;
    public float stoneAmount;
    public LayerMask obstacleLayerMask;

    /// <summary>
    /// The four arguments are stored in fields before anything else, because CoordToPos,
    /// EndIsAccesible and the door placement read them.
    /// </summary>
    public void GenerateMap(Vector3 _offset, Coord _startPos, Coord _endPos, int _xOffset) {
        offset = _offset;
        startPos = _startPos;
        endPos = _endPos;
        xOffset = _xOffset;

        System.Random prng = new System.Random(seed);
        // prng is seeded with the same seed, so the color pick and the later secret-room roll
        // repeat for a given seed.
        Main.ColorCombination currentColors = main.colorCombinations[prng.Next(0, main.colorCombinations.Length)];

        main.firstGroundColor = currentColors.groundColor;

        // Any earlier map under this object is destroyed at once and replaced, so calling this
        // again regenerates the room.
        string holderName = "Generated Map";
        if (transform.FindChild(holderName)) {
            DestroyImmediate(transform.FindChild(holderName).gameObject);
        }
        mapHolder = new GameObject(holderName).transform;
        mapHolder.parent = transform;

        openTileCoords = new List<Coord>();
        tileCoords = new List<Coord>();

        for (int x = 0; x < (int)mapSize.x; x++) {
            for (int y = 0; y < (int)mapSize.y; y++) {
                Coord newCoord = new Coord(x, y);
                tileCoords.Add(newCoord);
                openTileCoords.Add(newCoord);
            }
        }

        // The shuffled queue supplies obstacle candidates in a seeded order.
        shuffledTileCoords = new Queue<Coord>(Utility.ShuffleArray(tileCoords.ToArray(), seed));

        // The border ring is counted into the area: a 10×10 map with obstaclePercent 0.5 gives
        // 12·12·0.5·0.78 = 56.16, which truncates to 56 attempts.
        int obstacleCount = (int)((mapSize.x + 2) * (mapSize.y + 2) * obstaclePercent * .78f);
        bool[,] obstacleMap = new bool[(int)mapSize.x, (int)mapSize.y];

        int currentObstacleCount = 0;

        for (int i = 0; i < obstacleCount; i++) {
            Coord randomCoord = GetRandomCoord(shuffledTileCoords);

            obstacleMap[randomCoord.x, randomCoord.y] = true;
            currentObstacleCount++;

            // The start tile is refused by hand because the flood fill begins there whether or not
            // it is blocked; a blocked end fails the reachability test.
            if (!EndIsAccesible(obstacleMap, currentObstacleCount) || randomCoord == startPos) {
                obstacleMap[randomCoord.x, randomCoord.y] = false;
                currentObstacleCount--;
            }
        }

        // Runs after placement, so it can only open tiles, never block the path that was just
        // checked.
        CheckCorners(obstacleMap);

        // Default sits outside the -1..mapSize border range, so with no secret room no border tile
        // matches it and no extra opening is made.
        Coord specialRoomDoor = new Coord((int)mapSize.x + 3, (int)mapSize.y + 3);

        // The chance > 0 guard avoids dividing by zero; 0.25 gives Next(0, 4), a 1-in-4 room.
        if (chanceForSecretRoom > 0 && prng.Next(0, (int)(1 / chanceForSecretRoom)) == 0) {
            specialRoomDoor = SpecialRoomSpawn(obstacleMap);
            CreateSpecialRoom(specialRoomDoor, currentColors.obstacleColor);
        }

        // Covers a one-tile ring around the map plus every obstacle inside it.
        for (int x = -1; x <= (int)mapSize.x; x++) {
            for (int y = -1; y <= (int)mapSize.y; y++) {
                if (x == -1 || x == mapSize.x || y == -1 || y == mapSize.y || obstacleMap[x, y]) {
                    Coord tileCoord = new Coord(x, y);
                    // The wall is left open at the secret door, at the tile just below the start
                    // and at the tile just above the end.
                    bool isOpening = tileCoord == specialRoomDoor
                        || tileCoord == new Coord(startPos.x, startPos.y - 1)
                        || tileCoord == new Coord(endPos.x, endPos.y + 1);
                    if (!isOpening) {
                        Transform newObstacle = Instantiate(obstaclePrefab, CoordToPos(tileCoord) + Vector3.up * tileSize / 2, Quaternion.identity);
                        newObstacle.localScale = new Vector3(tileSize * tilePercentSize, tileSize, tileSize * tilePercentSize);
                        newObstacle.parent = mapHolder;
                        newObstacle.GetComponent<Renderer>().material.color = currentColors.obstacleColor;
                        // Border coordinates were never in the open list, so removing them changes
                        // nothing; only interior obstacles leave the list.
                        openTileCoords.Remove(tileCoord);
                    }
                }
            }
        }

        // The entry door sits near the start tile's -Z edge; the exit door near the end tile's +Z
        // edge and is turned 180°.
        Transform newDoor = Instantiate(doorPrefab, CoordToPos(startPos) - Vector3.forward * tileSize / 2.3f + Vector3.up * tileSize / 2.3f, Quaternion.identity);
        newDoor.localScale = new Vector3(tileSize * tilePercentSize, tileSize, 0.5f);
        newDoor.parent = mapHolder;

        Transform newDoor1 = Instantiate(doorPrefab, CoordToPos(endPos) + Vector3.forward * tileSize / 2.3f + Vector3.up * tileSize / 2.3f, Quaternion.Euler(0, 180, 0));
        newDoor1.localScale = new Vector3(tileSize * tilePercentSize, tileSize, 0.5f);
        newDoor1.parent = mapHolder;

        // Built after the walls, so stones and later spawns only draw tiles without an obstacle.
        shuffledOpenTileCoords = new Queue<Coord>(Utility.ShuffleArray(openTileCoords.ToArray(), seed));

        SpawnStones();

        if (spawner != null && A != null) {
            A.GetComponent<Grid>().gridWorldSize = new Vector2(mapSize.x * tileSize, mapSize.y * tileSize);
            // With xOffset other than 1, CoordToPos mirrors columns toward -X, so the grid's
            // origin moves back by the map width less one tile.
            if (xOffset == 1) {
                A.GetComponent<Grid>().CreateGrid(offset.x);
            } else {
                A.GetComponent<Grid>().CreateGrid(offset.x - mapSize.x * tileSize + tileSize);
            }

            spawner.SpawnEnemys();
        }
    }

    void SpawnStones() {
        // stoneAmount is a float: 2.5 runs for i = 0, 1, 2, giving three stones.
        for (int i = 0; i < stoneAmount; i++) {
            Vector3 pos = CoordToPos(GetRandomCoord(shuffledOpenTileCoords));
            Collider[] obstacles = Physics.OverlapSphere(pos, tileSize / 2f + 0.1f, obstacleLayerMask);
            if (obstacles.Length > 0) {
                // A stone that overlaps an obstacle is moved 1.35 units toward the first collider
                // found; its y is then set to 0.
                pos += (obstacles[0].transform.position - pos).normalized * 1.35f;
            }
            Transform newStone = Instantiate(stone, new Vector3(pos.x, 0, pos.z), Quaternion.Euler(-90, 0, 0));
            newStone.parent = mapHolder;
        }
    }

    /// <summary>
    /// The room's centre is two tiles outward from the door, on the side the door lies on.
    /// </summary>
    void CreateSpecialRoom(Coord specialRoomDoor, Color obstacleColor) {
        Coord secretRoomCentre = new Coord();

        if (specialRoomDoor.x == -1) {
            secretRoomCentre = new Coord(-3, specialRoomDoor.y);
        }

        if (specialRoomDoor.y == -1) {
            secretRoomCentre = new Coord(specialRoomDoor.x, -3);
        }

        if (specialRoomDoor.x == (int)mapSize.x) {
            secretRoomCentre = new Coord((int)mapSize.x + 2, specialRoomDoor.y);
        }

        if (specialRoomDoor.y == (int)mapSize.y) {
            secretRoomCentre = new Coord(specialRoomDoor.x, (int)mapSize.y + 2);
        }

        // Only the edge cells of the 5×5 block are walled, 16 in all, and the door cell is
        // skipped: door (-1, 4) gives centre (-3, 4), whose x + 2 edge is x = -1.
        for (int x = -2; x <= 2; x++) {
            for (int y = -2; y <= 2; y++) {
                if (x == 2 || x == -2 || y == 2 || y == -2) {
                    Coord addedCoord = new Coord(x + secretRoomCentre.x, y + secretRoomCentre.y);
                    if (addedCoord != specialRoomDoor) {
                        Transform newObstacle1 = Instantiate(obstaclePrefab, CoordToPos(addedCoord) + Vector3.up * tileSize / 2, Quaternion.identity);
                        newObstacle1.localScale = new Vector3(tileSize * tilePercentSize, tileSize, tileSize * tilePercentSize);
                        newObstacle1.parent = mapHolder;
                        newObstacle1.GetComponent<Renderer>().material.color = obstacleColor;
                    }
                }
            }
        }

        // The special item is placed at the room's centre, one unit up.
        Transform newSpecialItem = Instantiate(specialItem, CoordToPos(secretRoomCentre) + Vector3.up, Quaternion.identity);
        newSpecialItem.parent = mapHolder;
    }

    /// <summary>
    /// Candidates are open tiles on the map's outermost rows and columns.
    /// </summary>
    Coord SpecialRoomSpawn(bool[,] obstacleMap) {
        List<Coord> possibleCoords = new List<Coord>();

        for (int x = 0; x < obstacleMap.GetLength(0); x++) {
            for (int y = 0; y < obstacleMap.GetLength(1); y++) {
                if (x == 0 || x == obstacleMap.GetLength(0) - 1 || y == 0 || y == obstacleMap.GetLength(1) - 1) {
                    if (x != 0 || y != 0) {
                        if (x != obstacleMap.GetLength(0) - 1 || y != obstacleMap.GetLength(1) - 1) {
                            // Side columns keep y between 1 and height-2; top and bottom rows need
                            // x between 3 and width-4, so a width-10 bottom row offers x 3..6. All
                            // four corners drop out.
                            if (x < obstacleMap.GetLength(0) - 3 && x > 2 || y < obstacleMap.GetLength(1) - 1 && y > 0) {
                                if (!obstacleMap[x, y]) {
                                    possibleCoords.Add(new Coord(x, y));
                                }
                            }
                        }
                    }
                }
            }
        }

        Queue<Coord> shuffledPossibleCoords = new Queue<Coord>(Utility.ShuffleArray(possibleCoords.ToArray(), seed));
        Coord randomCoord = GetRandomCoord(shuffledPossibleCoords);
        Coord specialDoorPosition = new Coord(0, 0);

        // Left and right are tested before bottom and top, and the door is placed in the wall cell
        // just outside the chosen tile.
        if (randomCoord.x == 0) {
            specialDoorPosition = new Coord(-1, randomCoord.y);
        } else if (randomCoord.x == obstacleMap.GetLength(0) - 1) {
            specialDoorPosition = new Coord(obstacleMap.GetLength(0), randomCoord.y);
        } else if (randomCoord.y == 0) {
            specialDoorPosition = new Coord(randomCoord.x, -1);
        } else if (randomCoord.y == obstacleMap.GetLength(1) - 1) {
            specialDoorPosition = new Coord(randomCoord.x, obstacleMap.GetLength(1));
        }

        return specialDoorPosition;
    }

    void CheckCorners(bool[,] obstacleMap) {
        for (int x = 0; x < obstacleMap.GetLength(0); x++) {
            for (int y = 0; y < obstacleMap.GetLength(1); y++) {
                if (!obstacleMap[x, y]) {
                    for (int x1 = -1; x1 <= 1; x1++) {
                        for (int y1 = -1; y1 <= 1; y1++) {
                            int newX = x1 + x;
                            int newY = y1 + y;

                            if (x1 != 0 && y1 != 0 && newX >= 0 && newX < obstacleMap.GetLength(0) && newY >= 0 && newY < obstacleMap.GetLength(1)) {
                                // If a diagonal neighbour is open but both cells between them are
                                // walls, the cell at (x, newY) is opened, so the two tiles are
                                // joined by more than a shared corner.
                                if (!obstacleMap[newX, newY] && obstacleMap[x, newY] && obstacleMap[newX, y]) {
                                    obstacleMap[x, newY] = false;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Flood fill with four neighbours from startPos, marking each tile once in mapFlags.
    /// </summary>
    bool EndIsAccesible(bool[,] obstacleMap, int currentObstacleCount) {
        bool[,] mapFlags = new bool[obstacleMap.GetLength(0), obstacleMap.GetLength(1)];
        Queue<Coord> queue = new Queue<Coord>();

        queue.Enqueue(startPos);
        mapFlags[startPos.x, startPos.y] = true;

        bool endAccesible = false;

        // The start counts as the first reachable tile.
        int accesibleTileCount = 1;

        while (queue.Count > 0) {
            Coord tile = queue.Dequeue();

            for (int x = -1; x <= 1; x++) {
                for (int y = -1; y <= 1; y++) {
                    int neighbourX = tile.x + x;
                    int neighbourY = tile.y + y;
                    if (x == 0 || y == 0) {
                        if (neighbourX >= 0 && neighbourX < obstacleMap.GetLength(0) && neighbourY >= 0 && neighbourY < obstacleMap.GetLength(1)) {
                            if (!mapFlags[neighbourX, neighbourY] && !obstacleMap[neighbourX, neighbourY]) {
                                mapFlags[neighbourX, neighbourY] = true;
                                queue.Enqueue(new Coord(neighbourX, neighbourY));
                                accesibleTileCount++;

                                if (neighbourX == endPos.x && neighbourY == endPos.y) {
                                    endAccesible = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Every open tile must be reachable: a 10×10 map holding 56 obstacles needs 44 tiles
        // reached and the end among them.
        int targetAccesibleTileCount = (int)(mapSize.x * mapSize.y - currentObstacleCount);
        return endAccesible && targetAccesibleTileCount == accesibleTileCount;
    }

    /// <summary>
    /// Dequeues and re-enqueues, so the queue never empties and cycles through its seeded order
    /// again once every item has come round.
    /// </summary>
    Coord GetRandomCoord(Queue<Coord> queue) {
        Coord randomCoord = queue.Dequeue();
        queue.Enqueue(randomCoord);
        return randomCoord;
    }

    public Vector3 CoordToPos(Coord coord) {
        // x is scaled by xOffset, so negative values mirror columns; tileSize 2, xOffset -1, coord
        // (3, 1), offset (10, 0, 0) gives (4, 0, 2).
        return new Vector3(coord.x * tileSize * xOffset, 0, coord.y * tileSize) + offset;
    }

    public Vector3 GetRandomOpenTile(Vector3 prevPos, float range, float enemyRange) {
        Vector3 newPos;
        int counter = 0;
        while (true) {
            // offset.z is taken back out, so the returned z is just y · tileSize.
            newPos = CoordToPos(GetRandomCoord(shuffledOpenTileCoords)) - Vector3.forward * offset.z;
            // A zero prevPos means a first placement: the spot needs no collider on layer 9 or 11
            // within enemyRange and must be farther than enemyRange from the start tile.
            if (prevPos == Vector3.zero) {
                if (!Physics.CheckSphere(newPos, enemyRange, 1 << 9) && !Physics.CheckSphere(newPos, enemyRange, 1 << 11)) {
                    if ((newPos - (CoordToPos(startPos) - Vector3.forward * offset.z)).sqrMagnitude > Mathf.Pow(enemyRange, 2)) {
                        break;
                    }
                }
            } else {
                // Later placements must be farther than range from prevPos and have no layer-11
                // collider within enemyRange.
                float distance = (prevPos - newPos).sqrMagnitude;
                if (distance > Mathf.Pow(range, 2) && !Physics.CheckSphere(newPos, enemyRange, 1 << 11)) {
                    break;
                }
            }
            // At most 101 candidates are tried; after that the last one is returned even if it
            // failed the checks.
            if (counter >= 100) {
                break;
            }
            counter++;
        }
        return newPos;
    }

    public struct Coord {
        public int x;
        public int y;

        public Coord(int _x, int _y) {
            x = _x;
            y = _y;
        }

        /// <summary>
        /// Two coords are equal when both x and y match.
        /// </summary>
        public static bool operator ==(Coord c1, Coord c2) {
            return c1.x == c2.x && c1.y == c2.y;
        }

        public static bool operator !=(Coord c1, Coord c2) {
            return !(c1 == c2);
        }
    }
}
