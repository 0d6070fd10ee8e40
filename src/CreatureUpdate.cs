using System;
using UnityEngine;

// Этот скрипт хранит локальные переменные и логику поведения, используемые в опорных объектах существ.
// Общая функциональность вынесена в другие постоянные библиотеки: Creatures, CreatureHelpers, Main
public class CreatureUpdate : MonoBehaviour 
{
	// SpottedEnemy означает, что существо заметило игрока - примерно на SmallDistance метра или после получения повреждений.
	public bool SpottedEnemy { get; set; }	
	
	// элементы для коллизий и проверки расстояний
	public int Collided { get; set; }
	public float SmallDistanceSqr { get; set; }	
	public float MiddleDistanceSqr { get; set; }	
	public float RunDistanceSqr { get; set; }	

	// таймеры и флаги
	private bool CreatureNear; 
	private bool LastCreatureNear;	
	private float CreatureNearTime; 
	private float CreatureTerrainPositionTime; 
	private float CreatureCapsuleTime; 
	private float CreatureStateTime; 
	private float DirectionChangeAfterCollisionTime; // таймер, срабатывающий при обнаружении столкновения
	private float DirectionChangeAfterCollisionTimePeriod = 3.0f; // задержка перед следующей сменой направления после столкновения

	// параметры существа, задаваемые в инспекторе
	public bool AttacksIfNear;
	public float maxDamage = 20; // повреждения, после превышения которых существо умирает
	public float currentDamage { get; set; } 
	public float Speed = 0.33f;
	public float RunSpeed = 1.0f;
	public float MiddleDistance = 1.0f;
	public float SmallDistance = 0.5f;
	
	// объекты в иерархии каркасов, по которым подгоняется капсула коллайдера существа
	public Transform CreatureTransform { get; set; }
	public Transform Creature { get; set; }
	private Transform BatchTransform;
	private Transform LodHigh;
	private Transform Head;
	private Transform RArm1; 
	private Transform LArm1;	
	private Transform RLeg1; 
	private Transform LLeg1;
 
	// общий параметр состояния существа - в архитектуре аниматора
	// CreatureNextState - то, что может быть установлено / сброшено раз за кадр
	// CreatureState - то, что получается как значение после логики состояний
	// Normal: CreatureState == CreatureNextState
	// Но также: CreatureState не обновляется, пока существо в состоянии атаки, а CreatureNextState было установлено на какое-то другое состояние
	private Creatures.CreatureStates CreatureNextState;
	private Creatures.CreatureStates CreatureState = Creatures.CreatureStates.Count; 
	
	// аниматоры объекта для анимации существ
	private Animator[] CreatureAnimator; 
	private Animation[] CreatureAnimation; 
	public Creatures.CreatureTypes CreatureType;

	// состояние бега, поворот существа и длительность перехода между анимациями (используется также для плавного изменения CurrentSpeed к NextSpeed)
	private bool Run; 
	private Quaternion Rotation; 
	private float FadeLength = 0.25f; 
	
	// переменные для логики сдвига существ 
	private Vector3 CreatureMoveNextPosition = Vector3.zero;
	private Vector3 CreatureMoveNextPositionTemp = Vector3.zero;
	private float CreatureTerrainPositionTimePeriod = 0.5f; // как часто новые позиции прижимаются к поверхности

	// переменные для движения логики животных
	private Vector3 CreatureWalkNextPosition = Vector3.zero; // следующая цель ходьбы - случайная точка вокруг центра пакета
	private float CreatureWalkTime; // таймер выбора новой цели ходьбы
	private float CreatureWalkTimePeriod = 10.0f; // период выбора новой цели ходьбы

	// чтобы регулировать, когда капсула коллайдера объекта корректируется
	private float CreatureCapsuleTimePeriod = 0.5f; 
	
	// минимальное время в состоянии атаки перед сменой состояния
	private float CreatureStateTimePeriod = 2.0f;  
	 
	// существо мертво
	public bool Died { get; set; } 
 
	// звуки существа
	private int CreatureSoundCurrentNumber;
	private AudioSource CreatureSoundSource;	
	private bool CreatureMakesSound = true;

	// физическое тело существа
	private Rigidbody rb;
	
	// коллайдер существа
	private CapsuleCollider c;
	
	// скорость существа  
	private float CurrentSpeed;
	private float NextSpeed;
	
	// обработка столкновений
	void OnCollisionEnter(Collision collision) 
	{
		// такие объекты как ‘Terrain’, ‘Entities’ и тому подобные
		Collided = collision.collider.gameObject.layer;
	}
	
	/// <summary>
	/// Any exit resets Collided to -1, even while the creature still touches another object.
	/// </summary>
	void OnCollisionExit() 
	{
		// после того, как объект перестал касаться другого объекта, мы устанавливаем слой “null” = -1
		Collided = -1;
	}	 

	void Start() 
	{
		// устанавливаем, что мы не сталкивались ни с одним объектом
		Collided = -1;
		
		// трансформация объекта (существо)
		CreatureTransform = transform;
		
		// получаем пакет - родительский объект существа
		BatchTransform = CreatureTransform.parent;

		// начальная цель ходьбы - позиция пакета
		Vector3 BatchPosition = BatchTransform.position;
		// The batch (the parent) gives the centre of wandering, so the creature needs a parent
		// transform.
		CreatureWalkNextPosition = BatchPosition;
		
		// получаем компоненты объекта (анимированный каркас внутри опорного объекта)
		CreatureAnimator = CreatureTransform.GetComponentsInChildren<Animator>();
		CreatureAnimation = CreatureTransform.GetComponentsInChildren<Animation>();
					
		// получаем данные для звуков
		if (AttacksIfNear) 
		{
			// только для атакующих существ 
			CreatureSoundSource = CreatureHelpers.InitCreatureSounds(transform);
		}

		// различные проверки расстояний
		SmallDistanceSqr = SmallDistance * SmallDistance;
		MiddleDistanceSqr = MiddleDistance * MiddleDistance;
		// The run radius is seven times MiddleDistance, squared. With MiddleDistance = 1 the
		// creature runs while the player is within 7 m, which compares as 49 against squared
		// distances.
		RunDistanceSqr = MiddleDistance * 7.0f * (MiddleDistance * 7.0f);
		 
		// физическое тело существа
		rb = CreatureTransform.rigidbody;

		// существо сталкивается с объектами
		c = CreatureTransform.GetComponent<CapsuleCollider>();
		 
		// дочерний объект существа - самый детальный LOD, который используется, чтобы отобразить само существо
		LodHigh = CreatureTransform.FindChild("Lod_0");

		// в зависимости от типа существа получаем части тела из его иерархии для подгонки капсулы коллайдера
		Transform Spine1 = null; 
		
		// FallowDeer
		if (CreatureType == Creatures.CreatureTypes.FallowDeer) 
		{
			// Each FindChild step assumes that node exists. A renamed bone in the imported rig
			// fails here.
			Transform FallowDeerRootNode = LodHigh.FindChild("Scene_Root").FindChild("MapRoot").FindChild("MapRoot_Scene_Root"); 
			Transform FallowDeerGlobalSRT = FallowDeerRootNode.FindChild("MapRoot_Quadruped_Skeleton").FindChild("MapRoot_Quadruped_Skeleton_GlobalSRT").FindChild("MapRoot_Quadruped_Skeleton_UpperBody");
			Transform FallowDeerSpineRoot = FallowDeerGlobalSRT.FindChild("MapRoot_Quadruped_Skeleton_SpineRoot"); 
			Transform FallowDeerSpine = FallowDeerSpineRoot.FindChild("MapRoot_Quadruped_Skeleton_Spine1").FindChild("MapRoot_Quadruped_Skeleton_Spine2");
			Transform FallowDeerSpine3 = FallowDeerSpine.FindChild("MapRoot_Quadruped_Skeleton_Spine3");
			Transform FallowDeerChest = FallowDeerSpine3.FindChild("MapRoot_Quadruped_Skeleton_Chest").FindChild("MapRoot_Quadruped_Skeleton_ChestEffector");
			LArm1 = FallowDeerChest.FindChild("MapRoot_Quadruped_Skeleton_LShoulderRoot").FindChild("MapRoot_Quadruped_Skeleton_LShoulder").FindChild("MapRoot_Quadruped_Skeleton_eff1").FindChild("MapRoot_Quadruped_Skeleton_LRoot").FindChild("MapRoot_Quadruped_Skeleton_LThigh");
			RArm1 = FallowDeerChest.FindChild("MapRoot_Quadruped_Skeleton_RShoulderRoot").FindChild("MapRoot_Quadruped_Skeleton_RShoulder").FindChild("MapRoot_Quadruped_Skeleton_eff").FindChild("MapRoot_Quadruped_Skeleton_RRoot").FindChild("MapRoot_Quadruped_Skeleton_RThigh");
			Spine1 = FallowDeerChest.FindChild("MapRoot_Quadruped_Skeleton_SpineRoot1").FindChild("MapRoot_Quadruped_Skeleton_Spine4").FindChild("MapRoot_Quadruped_Skeleton_Spine5");
			Head = Spine1.FindChild("MapRoot_Quadruped_Skeleton_Spine6").FindChild("MapRoot_Quadruped_Skeleton_Chest1"); 
			LLeg1 = FallowDeerGlobalSRT.FindChild("MapRoot_Quadruped_Skeleton_BLLegRoot").FindChild("MapRoot_Quadruped_Skeleton_BLFemur").FindChild("MapRoot_Quadruped_Skeleton_BLTibia"); 
			RLeg1 = FallowDeerGlobalSRT.FindChild("MapRoot_Quadruped_Skeleton_BRLegRoot").FindChild("MapRoot_Quadruped_Skeleton_BRFemur").FindChild("MapRoot_Quadruped_Skeleton_BRTibia");
		}
		
		// Bear
		else if (CreatureType == Creatures.CreatureTypes.Bear) 
		{ 
			Transform BearRootNode = LodHigh.FindChild("BEAR_");
			Transform BearPelvis = BearRootNode.FindChild("BEAR_ Pelvis").FindChild("BEAR_ Spine").FindChild("BEAR_ Spine1");
			Transform BearNeck1 = BearPelvis.FindChild("BEAR_ Neck");
			Spine1 = BearNeck1.FindChild("BEAR_ Neck1");
			Head = Spine1.FindChild("BEAR_ Head"); 
			LArm1 = BearNeck1.FindChild("BEAR_ L Clavicle").FindChild("BEAR_ L UpperArm"); 
			RArm1 = BearNeck1.FindChild("BEAR_ R Clavicle").FindChild("BEAR_ R UpperArm"); 
			// Find with a path-free name searches direct children of Spine, as FindChild does.
			LLeg1 = BearRootNode.FindChild("BEAR_ Pelvis").FindChild("BEAR_ Spine").Find("BEAR_ L Thigh");
			RLeg1 = BearRootNode.FindChild("BEAR_ Pelvis").FindChild("BEAR_ Spine").Find("BEAR_ R Thigh");
		}
		
		// Boar
		else if (CreatureType == Creatures.CreatureTypes.Boar) 
		{ 
			Transform BoarRootNode = LodHigh.FindChild("BOAR_");
			Transform BoarPelvis = BoarRootNode.FindChild("BOAR_ Pelvis").FindChild("BOAR_ Spine").FindChild("BOAR_ Spine1"); 
			Transform BoarNeck1 = BoarPelvis.FindChild("BOAR_ Neck");
			Spine1 = BoarNeck1.FindChild("BOAR_ Neck1");
			Head = Spine1.FindChild("BOAR_ Neck2").FindChild("BOAR_ Head"); 
			LArm1 = BoarNeck1.FindChild("BOAR_ L Clavicle").FindChild("BOAR_ L UpperArm"); 
			RArm1 = BoarNeck1.FindChild("BOAR_ R Clavicle").FindChild("BOAR_ R UpperArm"); 
			LLeg1 = BoarRootNode.FindChild("BOAR_ Pelvis").FindChild("BOAR_ Spine").Find("BOAR_ L Thigh"); 
			RLeg1 = BoarRootNode.FindChild("BOAR_ Pelvis").FindChild("BOAR_ Spine").Find("BOAR_ R Thigh"); 
		}
		
		// Bison
		else if (CreatureType == Creatures.CreatureTypes.Bison) 
		{ 
			Transform BisonRootNode = LodHigh.FindChild("Scene_Root01").FindChild("Scene_Root0").FindChild("Scene_Root"); 
			Transform BisonGlobalSRT = BisonRootNode.FindChild("Quadruped_Skeleton").FindChild("Quadruped_Skeleton_GlobalSRT").FindChild("Quadruped_Skeleton_UpperBody"); 
			Transform BisonSpineRoot = BisonGlobalSRT.FindChild("Quadruped_Skeleton_SpineRoot"); 
			Transform BisonSpine = BisonSpineRoot.FindChild("Quadruped_Skeleton_Spine1").FindChild("Quadruped_Skeleton_Spine2"); 
			Transform BisonSpine3 = BisonSpine.FindChild("Quadruped_Skeleton_Spine3"); 
			Transform BisonChest = BisonSpine3.FindChild("Quadruped_Skeleton_Chest").FindChild("Quadruped_Skeleton_ChestEffector"); 
			LArm1 = BisonChest.FindChild("Quadruped_Skeleton_LShoulderRoot").FindChild("Quadruped_Skeleton_LShoulder").FindChild("Quadruped_Skeleton_eff1").FindChild("Quadruped_Skeleton_LRoot").FindChild("Quadruped_Skeleton_LThigh"); 
			RArm1 = BisonChest.FindChild("Quadruped_Skeleton_RShoulderRoot").FindChild("Quadruped_Skeleton_RShoulder").FindChild("Quadruped_Skeleton_eff").FindChild("Quadruped_Skeleton_RRoot").FindChild("Quadruped_Skeleton_RThigh"); 
			Spine1 = BisonChest.FindChild("Quadruped_Skeleton_SpineRoot1").FindChild("Quadruped_Skeleton_Spine4").FindChild("Quadruped_Skeleton_Spine5"); 
			Head = Spine1.FindChild("Quadruped_Skeleton_Spine6").FindChild("Quadruped_Skeleton_Chest1"); 
			LLeg1 = BisonGlobalSRT.FindChild("Quadruped_Skeleton_BLLegRoot").FindChild("Quadruped_Skeleton_BLFemur").FindChild("Quadruped_Skeleton_BLTibia"); 
			RLeg1 = BisonGlobalSRT.FindChild("Quadruped_Skeleton_BRLegRoot").FindChild("Quadruped_Skeleton_BRFemur").FindChild("Quadruped_Skeleton_BRTibia"); 
		}
		
		// Wolf
		else if (CreatureType == Creatures.CreatureTypes.Wolf) 
		{ 
			Transform WolfRootNode = LodHigh.FindChild("STANDARD_WOLF_"); 
			Transform WolfSpine = WolfRootNode.FindChild("STANDARD_WOLF_ Spine").FindChild("STANDARD_WOLF_ Spine1"); 
			Transform WolfNeck = WolfSpine.FindChild("STANDARD_WOLF_ Neck");
			Spine1 = WolfNeck.FindChild("STANDARD_WOLF_ Neck1");
			Head = Spine1.FindChild("STANDARD_WOLF_ Neck2").FindChild("STANDARD_WOLF_ Head"); 
			LArm1 = WolfNeck.FindChild("STANDARD_WOLF_ L Clavicle").FindChild("STANDARD_WOLF_ L UpperArm"); 
			RArm1 = WolfNeck.FindChild("STANDARD_WOLF_ R Clavicle").FindChild("STANDARD_WOLF_ R UpperArm"); 
			LLeg1 = WolfRootNode.FindChild("STANDARD_WOLF_ Pelvis").Find("STANDARD_WOLF_ L Thigh"); 
			RLeg1 = WolfRootNode.FindChild("STANDARD_WOLF_ Pelvis").Find("STANDARD_WOLF_ R Thigh"); 
		}
		
		// Rabbit
		else if (CreatureType == Creatures.CreatureTypes.Rabbit) 
		{ 
			Transform RabbitRootNode = LodHigh.FindChild("RABBIT_"); 
			Transform RabbitPelvis = RabbitRootNode.FindChild("RABBIT_ Pelvis").FindChild("RABBIT_ Spine").FindChild("RABBIT_ Spine1"); 
			Transform RabbitNeck = RabbitPelvis.FindChild("RABBIT_ Neck");
			Spine1 = RabbitNeck.FindChild("RABBIT_ Neck1"); 
			Head = Spine1.FindChild("RABBIT_ Head"); 
			LArm1 = RabbitNeck.FindChild("RABBIT_ L Clavicle").FindChild("RABBIT_ L UpperArm"); 
			RArm1 = RabbitNeck.FindChild("RABBIT_ R Clavicle").FindChild("RABBIT_ R UpperArm"); 
			LLeg1 = RabbitRootNode.FindChild("RABBIT_ Pelvis").FindChild("RABBIT_ Spine").Find("RABBIT_ L Thigh"); 
			RLeg1 = RabbitRootNode.FindChild("RABBIT_ Pelvis").FindChild("RABBIT_ Spine").Find("RABBIT_ R Thigh"); 
		}
		
		// Stag
		else if (CreatureType == Creatures.CreatureTypes.Stag) 
		{ 
			Transform StagRootNode = LodHigh.FindChild("STAG_");
			Transform StagPelvis = StagRootNode.FindChild("STAG_ Pelvis").FindChild("STAG_ Spine").FindChild("STAG_ Spine1"); 
			Transform StagNeck = StagPelvis.FindChild("STAG_ Neck"); 
			Spine1 = StagNeck.FindChild("STAG_ Neck1"); 
			Head = Spine1.FindChild("STAG_ Neck2").FindChild("STAG_ Head"); 
			LArm1 = StagNeck.FindChild("STAG_ L Clavicle").FindChild("STAG_ L UpperArm"); 
			RArm1 = StagNeck.FindChild("STAG_ R Clavicle").FindChild("STAG_ R UpperArm"); 
			LLeg1 = StagRootNode.FindChild("STAG_ Pelvis").FindChild("STAG_ Spine").Find("STAG_ L Thigh"); 
			RLeg1 = StagRootNode.FindChild("STAG_ Pelvis").FindChild("STAG_ Spine").Find("STAG_ R Thigh"); 		 
		}
	}
	
	void FixedUpdate() 
	{
		// звуки существа, исходя из расстояния до игрока (только для атакующих существ)
		UpdateCreatureSound();
			
		// Сначала: обновление капсулы коллайдера существа по его частям тела
		if (Helpers.TimerUpdated(ref CreatureCapsuleTime, CreatureCapsuleTimePeriod)) 
		{
			// The capsule is refitted from the limbs only every 0.5 s, which keeps this work off
			// most physics steps.
			CreatureHelpers.UpdateCreatureCapsule(CreatureTransform, c, Head, RLeg1, LLeg1, RArm1, LArm1); 
		}
		
		// плавно меняем текущую скорость к следующей скорости
		CurrentSpeed = Helpers.SlowlySetBase(CurrentSpeed, NextSpeed, Time.deltaTime / FadeLength);
		
		// Main.t is the player's transform and must be set before creatures update.
		Transform t = Main.t;
		Vector3 PlayerPosition = t.position;
		
		// только если создание все еще живо
		if (!Died) 
		{
			// квадрат расстояния до игрока
			float DistanceToPlayer = (rb.position - PlayerPosition).sqrMagnitude;
			bool CreatureCheckSmallDistance = DistanceToPlayer <= SmallDistanceSqr;
			bool CreatureCheckRunDistance = DistanceToPlayer <= RunDistanceSqr;
			// The pause screen suppresses spotting and attack, and forces wandering.
			bool ShowInterface = Interface.CurrentScreen == Interface.Screens.Pause;
			
			// сначала проверяем, заметило ли существо игрока
			if (!SpottedEnemy) 
			{				
				// Damage taken or standing within SmallDistance marks the player as spotted.
				// Nothing is spotted while the player's character is dead or the pause screen is
				// shown.
				SpottedEnemy = ((currentDamage != 0) || CreatureCheckSmallDistance) && !CharacterDamage.CharacterDied && !ShowInterface;
				Run = false;
			}
			else 
			{
				// пассивное существо бежит, пока игрок в пределах дистанции бега
				// атакующее существо бежит к игроку, пока он не рядом
				if (!AttacksIfNear) 
				{
					// A passive creature keeps fleeing while the player is within the run radius
					// (seven times MiddleDistance).
					Run = CreatureCheckRunDistance;
				}
				else 
				{
					// An aggressive creature keeps running toward the player until it is within
					// SmallDistance, then stops running so the attack branch can take over.
					Run = !CreatureCheckSmallDistance; 
				} 
				 				
				// если бег не нужен, сбрасываем флаг обнаружения игрока
				if (!Run) 
				{
					// Once no run is needed the spotted flag is cleared, so the creature goes back
					// to wandering until the next damage or close approach.
					SpottedEnemy = false;
				}
			} 
			
			// состояние ходьбы - когда существо (А) не рядом с игроком и не заметило его или (B) игра на паузе, и при этом не находится в состоянии бега
			bool IdleWalk = ((!CreatureCheckSmallDistance && !SpottedEnemy) || ShowInterface) && !Run;
			
			// состояние атаки - только когда это атакующее существо, которое (A) рядом с игроком И (B) не в состоянии ходьбы И (C) не в состоянии бега
			bool AttackState = AttacksIfNear && CreatureCheckSmallDistance && !IdleWalk && !Run && !CharacterDamage.CharacterDied && !ShowInterface;
			
			// центр пакета, вокруг которого бродит существо
			Vector3 CenterPosition = BatchTransform.position;
			
			// состояние ходьбы / покоя
			if (IdleWalk) 
			{ 		
				// при столкновении с объектом (не с поверхностью) выбираем новое направление движения
				if (Collided != -1 && Collided != Layers.TerrainLayerMask && DirectionChangeAfterCollisionTime <= 0) 
				{
					// задержка перед следующей сменой направления
					DirectionChangeAfterCollisionTime = DirectionChangeAfterCollisionTimePeriod;
				
					// варианты трех направлений: назад, вправо, влево
					int DirectionPicker = UnityEngine.Random.Range(0, 3);
					Vector3 NewDirection = -CreatureTransform.forward;
					if (DirectionPicker == 1) { NewDirection = CreatureTransform.right; }
					else if (DirectionPicker == 2) { NewDirection = -CreatureTransform.right; }
					// The new target lies MiddleDistance ahead along the chosen direction. It is
					// scaled onto the sphere of radius worldRadius, because the world is a sphere
					// around the origin.
					CreatureWalkNextPosition = ((CreatureTransform.position) + (NewDirection * MiddleDistance)).normalized * Settings.worldRadius;		
				}
				
				// обновление таймера
				if (DirectionChangeAfterCollisionTime > 0) { DirectionChangeAfterCollisionTime -= Time.deltaTime; }
						
				// каждые ‘CreatureWalkTimePeriod’ секунд мы получаем новую ‘CreatureWalkNextPosition’
				if (Helpers.TimerUpdated(ref CreatureWalkTime, CreatureWalkTimePeriod)) 
				{
					// новая позиция - середина между прежней целью и случайной точкой вокруг центра пакета
					// только если нет столкновения с объектами
					if (Collided == -1 || Collided == Layers.TerrainLayerMask)
					{
						// The new target is the halfway point between the previous target and a
						// random point within BatchWidthHalf of the batch centre. It is projected
						// back onto the world sphere, so the path drifts gradually and stays near
						// the batch.
						Vector3 NewPosition = Vector3.Lerp(CreatureWalkNextPosition, 
							UnityEngine.Random.insideUnitSphere * Creatures.BatchWidthHalf + CenterPosition, 0.5f).normalized * Settings.worldRadius; 
						// устанавливаем эту новую позицию
						CreatureWalkNextPosition = NewPosition; 
					}
				} 
				 
				// двигаемся к цели; true - если цель достигнута
				bool StopWalk = MoveCreatureToPoint(CreatureWalkNextPosition);
					
				if (StopWalk) 
				{
					CreatureNextState = Creatures.CreatureStates.Idle;
				}
				else 
				{
					CreatureNextState = Creatures.CreatureStates.Walk;
				}
			}
				
			// состояние бега
			else if (Run) 
			{
				CreatureNextState = Creatures.CreatureStates.Run;
			}
						
			// состояние атаки - только если это атакующее существо, которое рядом с игроком
			else if (AttackState) 
			{
				CreatureNextState = Creatures.CreatureStates.Attack;										
			}
		}
		
		// это создание мертво
		else 
		{
			CreatureNextState = Creatures.CreatureStates.Die;
		}
				
		// когда мы атакуем, мы должны дать существу время, чтобы проигрывалась анимация атаки, прежде чем мы переключим его в новое состояние
		// CreatureState обновляется от CreatureNextState сразу, кроме состояния атаки - там только при смерти или по таймеру
		if (CreatureState != Creatures.CreatureStates.Attack || CreatureNextState == Creatures.CreatureStates.Die || Helpers.TimerUpdated(ref CreatureStateTime, CreatureStateTimePeriod)) 
		{	
			CreatureState = CreatureNextState;
		}
		
		// меняем анимацию каркаса, если нам нужно
		if (CreatureState == Creatures.CreatureStates.Run) 
		{
			CreatureAnimationSet();
		
			Vector3 PositionToMove = PlayerPosition;
			// пассивные существа убегают от игрока, а атакующие бегут к нему
			if (!AttacksIfNear) { PositionToMove = (rb.position - PlayerPosition).normalized * MiddleDistance + rb.position; }
			MoveCreatureToPoint(PositionToMove);
		}

		else if (CreatureState == Creatures.CreatureStates.Attack) 
		{
			CreatureAnimationSet();
						
			// вращаем трансформацию так, чтобы смотреть в сторону игрока
			// направление вверх всегда от центра мира, как у любого объекта на поверхности
			Vector3 UpDirection = rb.position.normalized;
			Rotation = Quaternion.LookRotation((Main.t.position - rb.position).normalized, UpDirection);
			float DeltaTime = Time.deltaTime;
			// Lerping by deltaTime turns the creature only part of the way toward the player each
			// step, so it turns smoothly.
			rb.MoveRotation(Quaternion.Lerp(rb.rotation, Rotation, DeltaTime));
		}
		
		else if (CreatureState == Creatures.CreatureStates.Walk) 
		{
			CreatureAnimationSet();
		}
		
		else if (CreatureState == Creatures.CreatureStates.Idle) 
		{
			CreatureAnimationSet();
		}
		
		else if (CreatureState == Creatures.CreatureStates.Die) 
		{
			CreatureAnimationSet();
		}
	}
	
	// звуки атакующего существа при приближении к игроку
	void UpdateCreatureSound() 
	{
		if (AttacksIfNear && CreatureMakesSound)
		{
			// проверяем по общему таймеру
			if (Creatures.CreatureSound.Count > (int)CreatureType && Creatures.CreatureSound[(int)CreatureType].Count > 0 && 
				Interface.CurrentScreen == Interface.Screens.Play && Helpers.TimerUpdated(ref CreatureNearTime, Creatures.CreatureNearUpdatePeriod)) 
			{
				// CreatureNear is checked only on the shared timer, so a sound plays only when the
				// creature changes from far to near. Standing close does not repeat it.
				CreatureNear = !Died && (rb.position - Main.t.position).sqrMagnitude < SmallDistanceSqr;
				
				// звук проигрывается только, когда живое существо только что оказалось рядом с игроком
				if (Helpers.LastNotEqualCurrent<bool>(ref LastCreatureNear, CreatureNear) && CreatureNear) 
				{					
					// выбираем случайный вариант озвучки существа.
					CreatureSoundCurrentNumber = UnityEngine.Random.Range(0, Creatures.CreatureSound[(int)CreatureType].Count);
					// Range with integer bounds excludes the upper bound, so the index stays
					// within the list.
					CreatureSoundSource.clip = Creatures.CreatureSound[(int)CreatureType][CreatureSoundCurrentNumber];
					Helpers.PlaySoundWithRandomPitch(CreatureSoundSource);
				}
			}
		}			
	}
	
	// анимация существа. Две части: параметры ‘Animator’ и клипы ‘Animation’
	void CreatureAnimationSet() 
	{
		bool CreatureIsDying = CreatureState == Creatures.CreatureStates.Die;
		
		for (int Each = 0; Each < CreatureAnimator.Length; Each++) 
		{
            if (CreatureAnimator[Each].gameObject.activeSelf) 
			{
				// The animator's Die parameter is the current animator state, read so that Die is
				// written only once.
				bool DieAlreadySet = CreatureAnimator[Each].GetFloat("Die") == 1.0f;
				
				// не умирает
				if (!CreatureIsDying) 
				{
					bool GetActionAlreadySet = CreatureAnimator[Each].GetFloat("Action") == (float)CreatureState;
					if (!GetActionAlreadySet) 
					{
						CreatureAnimator[Each].SetFloat("Action", (float)CreatureState);
					}
					// DieAlreadySet comes from the animator, not from CreatureState. This keeps
					// Die at 1 if the animator already has it set.
					if (DieAlreadySet) 
					{
						CreatureAnimator[Each].SetFloat("Die", 1.0f);
					}
				}
				// умирает
				else 
				{
					if (!DieAlreadySet) 
					{
						CreatureAnimator[Each].SetFloat("Die", 1.0f);
					}
				}		
			}
		}
		
		string CreatureStateString = CreatureState.ToString();
		for (int Each2 = 0; Each2 < CreatureAnimation.Length; Each2++) 
		{				
			if (CreatureAnimation[Each2].gameObject.activeSelf) 
			{
				// The clip is cross-faded only when its name differs from the state name, so
				// Animation clips must be named after CreatureStates values.
				bool AnimationIsSame = (CreatureAnimation[Each2].clip.name) == CreatureStateString;
				if (!AnimationIsSame) 
				{
					CreatureAnimation[Each2].CrossFade(CreatureStateString, FadeLength);
					CreatureAnimation[Each2].clip = CreatureAnimation[Each2].GetClip(CreatureStateString);
				}
			}
		}	
	}

	// Перемещение существа
	bool MoveCreatureToPoint(Vector3 p) 
	{
		// при смене цели заново вычисляем её позицию на поверхности
		if (CreatureMoveNextPositionTemp != p) 
		{
			CreatureMoveNextPositionTemp = p;
			CreatureMoveNextPosition = TerrainHit.GetPositionOnTerrain(p, 0.0f);
		}

		Vector3 CreaturePosition = rb.position;
		Vector3 MoveCreaturePointDiff = CreatureMoveNextPosition - CreaturePosition;

		float CreatureDistanceToPoint = MoveCreaturePointDiff.sqrMagnitude;
		// The target counts as reached within 0.1 m, because 0.01 is the squared distance.
		bool StopMoving = CreatureDistanceToPoint <= 0.01f;
		if (!StopMoving)
		{
			Vector3 UpDirection = CreaturePosition.normalized;
			 
			// насколько быстро будет проходить процесс поворота: быстрее в состоянии бега
			float RotationLerpCoef = 0.125f;
			// An aggressive creature that has spotted the player moves at RunSpeed even before it
			// enters the Run state, except while the game is paused.
			bool RunMove = (CreatureNextState == Creatures.CreatureStates.Run || (AttacksIfNear && SpottedEnemy && Interface.CurrentScreen != Interface.Screens.Pause));
			NextSpeed = RunMove ? RunSpeed : Speed ;
			
			// CurrentSpeed eases toward NextSpeed over FadeLength, so a speed change takes effect
			// over several frames.
			float FrameSpeed = Time.deltaTime * CurrentSpeed;
			Vector3 MoveNextPosition = CreaturePosition + (MoveCreaturePointDiff.normalized * FrameSpeed);
			// The body moves along its own forward direction, not straight toward the target. Its
			// turn toward the target then steers it along a curve.
			Vector3 RotateNextPosition = CreaturePosition + (rb.rotation * Vector3.forward * FrameSpeed);
			
			// периодически (по таймеру ‘CreatureTerrainPositionTimePeriod’) прижимаем новые позиции к поверхности
			if (Helpers.TimerUpdated(ref CreatureTerrainPositionTime, CreatureTerrainPositionTimePeriod)) 
			{
				MoveNextPosition = TerrainHit.GetPositionOnTerrain(MoveNextPosition, 0.0f);
				RotateNextPosition = TerrainHit.GetPositionOnTerrain(RotateNextPosition, 0.0f);
			}
			
			// While running the turn is eight times faster: deltaTime divided by 0.125 instead of
			// by 1.
			float RotationLerpProgress =  Time.deltaTime / (RunMove ? RotationLerpCoef : 1.0f);
			// поворачиваемся в направлении движения, если оно есть
			if (MoveNextPosition != CreaturePosition) 
			{ 
				Rotation = Quaternion.LookRotation((MoveNextPosition - CreaturePosition).normalized, UpDirection);
			}
			rb.MoveRotation(Quaternion.Lerp(rb.rotation, Rotation, RotationLerpProgress));
			rb.MovePosition(RotateNextPosition);
		}
		else 
		{ 
			// At the target NextSpeed drops to 0, and the speed eases down to it.
			NextSpeed = 0;
		}
		
		return StopMoving;
	}
	
	void ApplyDamage(float damage) 
	{
		currentDamage += damage;
		// Death comes only once currentDamage goes past maxDamage, not when it equals it. The
		// !Died check counts each kill once, and no kill is counted after the game has ended.
		if (currentDamage > maxDamage && !Died)
		{
			Died = true;
				// Damage is reset on death, so the currentDamage check for spotting no longer sees
				// this damage.
				currentDamage = 0;
			
				if (!Main.GameEnded) { Main.CreaturesKilled++; }
		}
	}
}
