/*
 * Plays a GPU-baked animation from the CPU, keeping the baker's ECS component structs as ordinary
 * fields instead of on entities. Init copies clip data, event occurrences and baked anchor
 * matrices out of a GpuEcsAnimatorBehaviour. After that, Update runs Execute once per call.
 * Execute advances normalized time and starts a cross-fade whenever the requested animation ID
 * changes. It packs frame indices and weights into the shaderData matrix and interpolates each
 * attachment anchor's transform from the baked per-frame table. SetAnimtionIndex and SetSpeed only
 * edit the control struct, so their effect shows on the next Execute. Init must run before any
 * other call.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using GPUECSAnimationBaker.Engine.AnimatorSystem;
using Unity.Transforms;
using UnityEngine;

public class GPUAnimtion
{
    public GpuEcsAnimationDataComponent gpuEcsAnimationData;
    public List<GpuEcsAnimationDataBufferElement> gpuEcsAnimationDataBuffer;
    public List<GpuEcsAnimationEventOccurenceBufferElement> gpuEcsAnimationEventOccurenceBuffer;
    public GpuEcsAnimatorShaderDataComponent gpuEcsAnimatorShaderData;
    public GpuEcsAnimatorInitializedComponent gpuEcsAnimatorInitialized;
    /// <summary>
    /// Requested playback: the animator info, transitionSpeed (seconds for a full cross-fade) and
    /// startNormalizedTime. Execute compares this with the transition info on each call.
    /// </summary>
    private GpuEcsAnimatorControlComponent gpuEcsAnimatorControl;
    private GpuEcsAnimatorControlStateComponent gpuEcsAnimatorControlState;
    /// <summary>
    /// Current and previous AnimatorInfo, plus blendPreviousToCurrent. The blend is set to 0 when a
    /// clip switch starts and rises to 1.
    /// </summary>
    private GpuEcsAnimatorTransitionInfoComponent gpuEcsAnimatorTransitionInfo;
    /// <summary>
    /// Normalized time (0 to 1 over the clip) and the stopped flag, for both the current clip and
    /// the previous clip.
    /// </summary>
    private GpuEcsAnimatorStateComponent gpuEcsAnimatorState;
    /// <summary>
    /// Baked anchor matrices stored anchor by anchor, with totalNbrOfFrames entries per anchor.
    /// LerpNextFrame reads them at baseIndex + frame.
    /// </summary>
    public List<GpuEcsAttachmentAnchorDataBufferElement> gpuEcsAttachmentAnchorData;
    /// <summary>
    /// One interpolated transform per anchor. Execute rewrites them and GetGPUAnchors reads them.
    /// </summary>
    public List<GpuEcsCurrentAttachmentAnchorBufferElement> gpuEcsCurrentAttachmentAnchors;
    /// <summary>
    /// Holds only the latest event crossed. Each new crossing overwrites it, and Execute never
    /// resets it.
    /// </summary>
    public GpuEcsAnimatorEventBufferElement gpuEcsAnimatorEventBuffer;
    public int animtionIndex = 0;

    /// <summary>
    /// Multiplies the time step in UpdateAnimationNormalizedTime. A value of 0 freezes the clip
    /// without setting its stopped flag.
    /// </summary>
    public void SetSpeed(float speed)
    {
        gpuEcsAnimatorControl.animatorInfo.speedFactor = speed;
    }
    /// <summary>
    /// Replaces the whole animator info, including blendFactor and speedFactor. A different
    /// animationID starts a cross-fade on the next Execute. With transitionSpeed left at 0 by Init,
    /// that fade completes at once.
    /// </summary>
    [ContextMenu("adadadsa")]
    public void SetAnimtionIndex(AnimatorInfo animatorInfo)
    {
        gpuEcsAnimatorControl.animatorInfo = animatorInfo;
    
    }
    /// <summary>
    /// Changes only the clip. The ID indexes gpuEcsAnimationDataBuffer, so it must be below the
    /// number of baked animations.
    /// </summary>
    public void SetAnimtionIndex(int animationID)
    {
        gpuEcsAnimatorControl.animatorInfo.animationID = animationID;
    }

    /// <summary>
    /// An out-of-range index or a missing list yields the origin and identity rather than throwing.
    /// Position is the matrix's translation and rotation is its rotation part, both in the space of
    /// the baked anchor matrices; no GameObject transform is applied.
    /// </summary>
    public void GetGPUAnchors(int index, out Vector3 pos, out Quaternion unityQuaternion)
    {
        if (index < 0 || gpuEcsCurrentAttachmentAnchors == null || gpuEcsCurrentAttachmentAnchors.Count <= index)
        {
            pos = Vector3.zero;
            unityQuaternion = Quaternion.identity;
            return;
        }
        GpuEcsCurrentAttachmentAnchorBufferElement anchor = gpuEcsCurrentAttachmentAnchors[index];
        float3 position = anchor.currentTransform.TransformPoint(float3.zero);
        pos = new Vector3(position.x, position.y, position.z);
        var rotation = anchor.currentTransform.TransformRotation(quaternion.identity).value;
        unityQuaternion = new Quaternion(rotation.x, rotation.y, rotation.z, rotation.w);
    }

    /// <summary>
    /// Time advances by Time.deltaTime inside each call, so calling this twice in one frame doubles
    /// playback speed.
    /// </summary>
    public void Update()
    {
        Execute();
    }

    /// <summary>
    /// Rebuilds every field from the behaviour, so calling it again restarts playback from the
    /// initial animation.
    /// </summary>
    public void Init(GpuEcsAnimatorBehaviour gpuEcsAnimatorBehaviour)
    {
        gpuEcsAnimationData = new GpuEcsAnimationDataComponent
        {
            nbrOfAttachmentAnchors = gpuEcsAnimatorBehaviour.nbrOfAttachmentAnchors,
            totalNbrOfFrames = gpuEcsAnimatorBehaviour.totalNbrOfFrames
        };

        gpuEcsAnimationDataBuffer = new List<GpuEcsAnimationDataBufferElement>();
        for (int i = 0; i < gpuEcsAnimatorBehaviour.animations.Length; i++)
        {
            GpuEcsAnimationData animationData = gpuEcsAnimatorBehaviour.animations[i];
            gpuEcsAnimationDataBuffer.Add(new GpuEcsAnimationDataBufferElement
            {
                startFrameIndex = animationData.startFrameIndex,
                nbrOfFramesPerSample = animationData.nbrOfFramesPerSample,
                nbrOfInBetweenSamples = animationData.nbrOfInBetweenSamples,
                blendTimeCorrection = animationData.blendTimeCorrection,
                startEventOccurenceId = animationData.startEventOccurenceId,
                nbrOfEventOccurenceIds = animationData.nbrOfEventOccurenceIds,
                loop = animationData.loop
            });
        }

        gpuEcsAnimationEventOccurenceBuffer = new List<GpuEcsAnimationEventOccurenceBufferElement>();
        for (int i = 0; i < gpuEcsAnimatorBehaviour.animationEventOccurences.Length; i++)
        {
            GpuEcsAnimationEventOccurence eventOccurence = gpuEcsAnimatorBehaviour.animationEventOccurences[i];
            gpuEcsAnimationEventOccurenceBuffer.Add(new GpuEcsAnimationEventOccurenceBufferElement
            {
                eventNormalizedTime = eventOccurence.eventNormalizedTime,
                eventId = eventOccurence.eventId
            });
        }

        // Uses the same row layout that Execute writes: row 0 reads as primary weight 1,
        // transition 0, frame 0. The first baked frame therefore shows until Execute runs.
        gpuEcsAnimatorShaderData = new GpuEcsAnimatorShaderDataComponent
        {
            shaderData = new float4x4(1F, 0F, 0F, 0F, 0F, 0F, 0F, 0F, 0F, 0F, 0F, 0F, 0F, 0F, 0F, 0F)
        };

        // Without an initializer component, playback starts at animation 0.
        int startAnimationId = 0;
        var initializer = gpuEcsAnimatorBehaviour.GetComponent<GpuEcsAnimatorInitializerBehaviour>();
        if (initializer != null)
        {
            startAnimationId = initializer.GetInitialAnimationID();
        }
        // False makes the first Execute set up the transition and state directly instead of
        // starting a cross-fade.
        gpuEcsAnimatorInitialized = new GpuEcsAnimatorInitializedComponent { initialized = false };
        gpuEcsAnimatorControl = new GpuEcsAnimatorControlComponent
        {
            animatorInfo = new AnimatorInfo
            {
                animationID = startAnimationId,
                blendFactor = 0,
                speedFactor = 1
            },
            transitionSpeed = 0,
            startNormalizedTime = 0
        };
        // Start lets a non-looping clip wrap during the first Execute. Execute then replaces it
        // with KeepCurrentState, so a control state acts for one call only.
        gpuEcsAnimatorControlState = new GpuEcsAnimatorControlStateComponent { state = GpuEcsAnimatorControlStates.Start };
        gpuEcsAnimatorTransitionInfo = new GpuEcsAnimatorTransitionInfoComponent();
        gpuEcsAnimatorState = new GpuEcsAnimatorStateComponent();

        gpuEcsAttachmentAnchorData = new List<GpuEcsAttachmentAnchorDataBufferElement>();
        gpuEcsCurrentAttachmentAnchors = new List<GpuEcsCurrentAttachmentAnchorBufferElement>();
        if (gpuEcsAnimatorBehaviour.attachmentAnchorData != null && gpuEcsAnimatorBehaviour.nbrOfAttachmentAnchors > 0)
        {
            // The table length comes from anchorTransforms, but Execute indexes it as
            // totalNbrOfFrames entries per anchor for nbrOfAttachmentAnchors anchors, so the baked
            // data must match that layout.
            int attachmentAnchorTransformContainerCount = gpuEcsAnimatorBehaviour.attachmentAnchorData.anchorTransforms.Length;
     
            // The Temp NativeArray only stages the copy. AddRange moves the elements into the
            // managed list, and the array is disposed right after.
            Unity.Collections.NativeArray<GpuEcsAttachmentAnchorDataBufferElement> gpuEcsAttachmentAnchorData =
                new Unity.Collections.NativeArray<GpuEcsAttachmentAnchorDataBufferElement>(attachmentAnchorTransformContainerCount, Unity.Collections.Allocator.Temp, Unity.Collections.NativeArrayOptions.ClearMemory);
            for (int i = 0; i < attachmentAnchorTransformContainerCount; i++)
            {
                gpuEcsAttachmentAnchorData[i] = new GpuEcsAttachmentAnchorDataBufferElement
                {
                    anchorTransform = gpuEcsAnimatorBehaviour.attachmentAnchorData.anchorTransforms[i]
                };
            }

            this.gpuEcsAttachmentAnchorData.AddRange(gpuEcsAttachmentAnchorData);
            gpuEcsAttachmentAnchorData.Dispose();

            // ClearMemory gives one zeroed matrix per anchor, so Execute can assign by index from
            // its first call.
            Unity.Collections.NativeArray<GpuEcsCurrentAttachmentAnchorBufferElement> gpuEcsCurrentAttachmentAnchors =
                new Unity.Collections.NativeArray<GpuEcsCurrentAttachmentAnchorBufferElement>(gpuEcsAnimatorBehaviour.nbrOfAttachmentAnchors, Unity.Collections.Allocator.Temp, Unity.Collections.NativeArrayOptions.ClearMemory);
            this.gpuEcsCurrentAttachmentAnchors.AddRange(gpuEcsCurrentAttachmentAnchors);
            gpuEcsCurrentAttachmentAnchors.Dispose();
        }

        gpuEcsAnimatorEventBuffer = new GpuEcsAnimatorEventBufferElement();
    }

    public void Execute()
    {
        // On the first call there is no previous clip: blend is 1, so only the current clip plays,
        // and it starts at startNormalizedTime.
        if (!gpuEcsAnimatorInitialized.initialized)
        {
            gpuEcsAnimatorTransitionInfo = new GpuEcsAnimatorTransitionInfoComponent
            {
                current = gpuEcsAnimatorControl.animatorInfo,
                blendPreviousToCurrent = 1
            };

            gpuEcsAnimatorState = new GpuEcsAnimatorStateComponent
            {
                currentNormalizedTime = gpuEcsAnimatorControl.startNormalizedTime,
                stoppedPrevious = false,
                stoppedCurrent = false
            };

            gpuEcsAnimatorInitialized.initialized = true;
        }
        else if (gpuEcsAnimatorControl.animatorInfo.animationID != gpuEcsAnimatorTransitionInfo.current.animationID)
        {
            // A changed ID starts a cross-fade. The old current clip becomes previous and keeps
            // its time and stopped flag, the new clip starts at startNormalizedTime, and the blend
            // restarts at 0.
            gpuEcsAnimatorTransitionInfo = new GpuEcsAnimatorTransitionInfoComponent
            {
                current = gpuEcsAnimatorControl.animatorInfo,
                previous = gpuEcsAnimatorTransitionInfo.current,
                blendPreviousToCurrent = 0
            };

            gpuEcsAnimatorState = new GpuEcsAnimatorStateComponent
            {
                previousNormalizedTime = gpuEcsAnimatorState.currentNormalizedTime,
                stoppedPrevious = gpuEcsAnimatorState.stoppedCurrent,
                currentNormalizedTime = gpuEcsAnimatorControl.startNormalizedTime,
                stoppedCurrent = false
            };
        }
        else
        {
            // With the same ID, blendFactor and speedFactor changes pass through without
            // restarting the clip.
            gpuEcsAnimatorTransitionInfo.current = gpuEcsAnimatorControl.animatorInfo;
        }

        // Captured before the reset below, so this call's UpdateAnimatorState still sees a pending
        // Start or Stop.
        GpuEcsAnimatorControlStates state = gpuEcsAnimatorControlState.state;

        // Start resumes a stopped clip and Stop freezes it. Either request is consumed by this
        // call.
        if (gpuEcsAnimatorControlState.state == GpuEcsAnimatorControlStates.Start)
        {
            gpuEcsAnimatorState.stoppedCurrent = false;
        }
        else if (gpuEcsAnimatorControlState.state == GpuEcsAnimatorControlStates.Stop)
        {
            gpuEcsAnimatorState.stoppedCurrent = true;
        }

        gpuEcsAnimatorControlState.state = GpuEcsAnimatorControlStates.KeepCurrentState;

        // While the current clip is stopped, shaderData and the anchors keep their last values,
        // including a half-finished cross-fade.
        if (!gpuEcsAnimatorState.stoppedCurrent)
        {
            UpdateAnimatorState(
                ref gpuEcsAnimatorState.currentNormalizedTime,
                ref gpuEcsAnimatorState.stoppedCurrent,
                ref gpuEcsAnimatorEventBuffer,
                gpuEcsAnimatorTransitionInfo.current,
                state,
                gpuEcsAnimationDataBuffer,
                gpuEcsAnimationEventOccurenceBuffer,
                out float primaryBlendFactor,
                out float primaryTransitionToNextFrame,
                out int primaryFrameIndex,
                out float secondaryBlendFactor,
                out float secondaryTransitionToNextFrame,
                out int secondaryFrameIndex,
                false);

            // Steady state: the previous clip is ignored, and rows 2 and 3 of shaderData are zero.
            if (gpuEcsAnimatorTransitionInfo.blendPreviousToCurrent >= 1.0f)
            {

                gpuEcsAnimatorShaderData.shaderData = new float4x4(
                    primaryBlendFactor, primaryTransitionToNextFrame, primaryFrameIndex, 0F,
                    secondaryBlendFactor, secondaryTransitionToNextFrame, secondaryFrameIndex, 0F,
                    0F, 0F, 0F, 0F,
                    0F, 0F, 0F, 0F);

                // Anchor i's frames start at totalNbrOfFrames * i. For example, with 120 frames,
                // anchor 2 reads from entry 240 onward.
                for (int i = 0; i < gpuEcsAnimationData.nbrOfAttachmentAnchors; i++)
                {

                    int baseIndex = gpuEcsAnimationData.totalNbrOfFrames * i;

                    gpuEcsCurrentAttachmentAnchors[i] = new GpuEcsCurrentAttachmentAnchorBufferElement
                    {
                        currentTransform = LerpBlend(gpuEcsAttachmentAnchorData, baseIndex,
                            primaryFrameIndex, secondaryFrameIndex,
                            primaryTransitionToNextFrame, secondaryTransitionToNextFrame,
                            secondaryBlendFactor)
                    };
                }
            }
            else
            {
                // A value of 0 finishes the fade at once. With transitionSpeed 0.25 at 60 fps,
                // each call adds (1/60)/0.25 ≈ 0.0667, so the fade takes about 15 frames.
                if (gpuEcsAnimatorControl.transitionSpeed == 0.0f)
                {
                    gpuEcsAnimatorTransitionInfo.blendPreviousToCurrent = 1.0f;
                }
                else
                {
                    gpuEcsAnimatorTransitionInfo.blendPreviousToCurrent += Time.deltaTime / gpuEcsAnimatorControl.transitionSpeed;

                    if (gpuEcsAnimatorTransitionInfo.blendPreviousToCurrent > 1.0f)
                    {
                        gpuEcsAnimatorTransitionInfo.blendPreviousToCurrent = 1.0f;
                    }
                }

                float blendPreviousToCurrent = gpuEcsAnimatorTransitionInfo.blendPreviousToCurrent;
                float blendPreviousToCurrentInverse = 1.0f - blendPreviousToCurrent;

                // forPrevious true makes the outgoing clip clamp at its end and stop instead of
                // looping.
                UpdateAnimatorState(
                    ref gpuEcsAnimatorState.previousNormalizedTime,
                    ref gpuEcsAnimatorState.stoppedPrevious,
                    ref gpuEcsAnimatorEventBuffer,
                    gpuEcsAnimatorTransitionInfo.previous,
                    state,
                    gpuEcsAnimationDataBuffer,
                    gpuEcsAnimationEventOccurenceBuffer,
                    out float previousPrimaryBlendFactor,
                    out float previousPrimaryTransitionToNextFrame,
                    out int previousPrimaryFrameIndex,
                    out float previousSecondaryBlendFactor,
                    out float previousSecondaryTransitionToNextFrame,
                    out int previousSecondaryFrameIndex,
                    true);

                // Rows 0 and 1 hold the current clip scaled by the blend; rows 2 and 3 hold the
                // previous clip scaled by 1 - blend. For example, blend 0.25 with single-sample
                // clips gives weights 0.25 and 0.75.
                gpuEcsAnimatorShaderData.shaderData = new float4x4(
                    blendPreviousToCurrent * primaryBlendFactor, primaryTransitionToNextFrame, primaryFrameIndex, 0F,
                    blendPreviousToCurrent * secondaryBlendFactor, secondaryTransitionToNextFrame, secondaryFrameIndex, 0F,
                    blendPreviousToCurrentInverse * previousPrimaryBlendFactor, previousPrimaryTransitionToNextFrame, previousPrimaryFrameIndex, 0F,
                    blendPreviousToCurrentInverse * previousSecondaryBlendFactor, previousSecondaryTransitionToNextFrame, previousSecondaryFrameIndex, 0F);

                for (int i = 0; i < gpuEcsAnimationData.nbrOfAttachmentAnchors; i++)
                {
                    int baseIndex = gpuEcsAnimationData.totalNbrOfFrames * i;

                    // Each clip's anchor pose is built separately, then moved from the previous
                    // pose toward the current one by the same blend the shader uses.
                    var transformCurr = LerpBlend(gpuEcsAttachmentAnchorData, baseIndex,
                        primaryFrameIndex, secondaryFrameIndex,
                        primaryTransitionToNextFrame, secondaryTransitionToNextFrame,
                        secondaryBlendFactor);

                    var transformPrev = LerpBlend(gpuEcsAttachmentAnchorData, baseIndex,
                        previousPrimaryFrameIndex, previousSecondaryFrameIndex,
                        previousPrimaryTransitionToNextFrame, previousSecondaryTransitionToNextFrame,
                        previousSecondaryBlendFactor);

                    gpuEcsCurrentAttachmentAnchors[i] = new GpuEcsCurrentAttachmentAnchorBufferElement
                    {
                        currentTransform = LerpTransform(transformPrev,
                            transformCurr, blendPreviousToCurrent)
                    };
                }
            }
        }
    }

    /// <summary>
    /// Combines two sample frames of one clip, weighting frame B by t. Exactly 0 or 1 skips the
    /// unused sample, so a single-sample clip never reads its zeroed secondary index.
    /// </summary>
    private float4x4 LerpBlend(
        in List<GpuEcsAttachmentAnchorDataBufferElement> gpuEcsAttachmentAnchorData, int baseIndex,
        int frameIndexA, int frameIndexB,
        float frameIndexATransitionToNextFrame, float frameIndexBTransitionToNextFrame, float t)
    {
        float4x4 fromValue;
        if (t == 0f)
        {
            fromValue = LerpNextFrame(gpuEcsAttachmentAnchorData, baseIndex, frameIndexA, frameIndexATransitionToNextFrame);
        }
        else if (t == 1f)
        {
            fromValue = LerpNextFrame(gpuEcsAttachmentAnchorData, baseIndex, frameIndexB, frameIndexBTransitionToNextFrame);
        }
        else
        {
            float4x4 fromValueFrameA = LerpNextFrame(gpuEcsAttachmentAnchorData, baseIndex, frameIndexA, frameIndexATransitionToNextFrame);
            float4x4 fromValueFrameB = LerpNextFrame(gpuEcsAttachmentAnchorData, baseIndex, frameIndexB, frameIndexBTransitionToNextFrame);

            fromValue = LerpTransform(fromValueFrameA, fromValueFrameB, t);
        }

        return fromValue;
    }

    /// <summary>
    /// Reads entries baseIndex + frameIndex and the one after it, so frameIndex must stay at most
    /// the clip's last frame minus one. UpdateAnimationNormalizedTime keeps to that.
    /// </summary>
    private float4x4 LerpNextFrame(
        in List<GpuEcsAttachmentAnchorDataBufferElement> gpuEcsAttachmentAnchorData,
        int baseIndex,
        int frameIndex,
        float transitionToNextFrame)
    {
        return LerpTransform(
            gpuEcsAttachmentAnchorData[baseIndex + frameIndex].anchorTransform,
            gpuEcsAttachmentAnchorData[baseIndex + frameIndex + 1].anchorTransform,
            transitionToNextFrame);
    }

    /// <summary>
    /// Takes translation from column 3 and rotation from the matrix, lerps position, slerps
    /// rotation, then rebuilds with unit scale, so any baked scale or shear is dropped.
    /// </summary>
    private float4x4 LerpTransform(float4x4 valueA, float4x4 valueB, float t)
    {
        float3 locA = new float3(valueA.c3.x, valueA.c3.y, valueA.c3.z);
        quaternion rotA = new quaternion(valueA);
        float3 locB = new float3(valueB.c3.x, valueB.c3.y, valueB.c3.z);
        quaternion rotB = new quaternion(valueB);

        float3 position = math.lerp(locA, locB, t);
        quaternion rotInterp = math.slerp(rotA, rotB, t);

        return float4x4.TRS(position, rotInterp, new float3(1, 1, 1));
    }

    /// <summary>
    /// Turns animatorInfo into two weighted frame indices. Clips with several in-between samples
    /// store nbrOfFramesPerSample frames per sample back to back, and blendFactor selects between
    /// neighbouring samples. Example: 5 samples and blendFactor 0.6 give floatIndex 2.4, so sample
    /// 2 gets weight 0.6 and sample 3 gets 0.4.
    /// </summary>
    private void UpdateAnimatorState(ref float normalizedTime, ref bool stopped,
        ref GpuEcsAnimatorEventBufferElement gpuEcsAnimatorEventBuffer, AnimatorInfo animatorInfo,
        in GpuEcsAnimatorControlStates controlState,
        in List<GpuEcsAnimationDataBufferElement> gpuEcsAnimationDataBuffer,
        in List<GpuEcsAnimationEventOccurenceBufferElement> gpuEcsAnimationEventOccurenceBuffer,
        out float primaryBlendFactor, out float primaryTransitionToNextFrame, out int primaryFrameIndex,
        out float secondaryBlendFactor, out float secondaryTransitionToNextFrame, out int secondaryFrameIndex, bool forPrevious)
    {
        GpuEcsAnimationDataBufferElement animationData = gpuEcsAnimationDataBuffer[animatorInfo.animationID];
        // A single-sample clip gets the full primary weight. Its secondary outputs are zeroed with
        // weight 0.
        if (animationData.nbrOfInBetweenSamples == 1)
        {
            float blendSpeedAdjustment = 1.0f;
            UpdateAnimationNormalizedTime(
                ref normalizedTime,
                ref stopped,
                ref gpuEcsAnimatorEventBuffer,
                animatorInfo,
                controlState,
                gpuEcsAnimationEventOccurenceBuffer,
                animationData,
                blendSpeedAdjustment,
                out float transitionToNextFrame,
                out int relativeFrameIndex,
                forPrevious);

            primaryBlendFactor = 1.0f;
            primaryTransitionToNextFrame = transitionToNextFrame;
            primaryFrameIndex = animationData.startFrameIndex + relativeFrameIndex;
            secondaryBlendFactor = 0.0f;
            secondaryTransitionToNextFrame = 0.0f;
            secondaryFrameIndex = 0;
        }
        else
        {
            float highBlendFactor = (float)(animationData.nbrOfInBetweenSamples - 1);
            float floatIndex = animatorInfo.blendFactor * highBlendFactor;
            int tempIndex = (int)math.floor(floatIndex);
            float t = floatIndex - tempIndex;
            // Interpolates the speed multiplier from 1 at blendFactor 0 to blendTimeCorrection at
            // 1. For example, a correction of 1.5 at blend 0.5 gives 1.25.
            float blendSpeedAdjustment =
                (animatorInfo.blendFactor * animationData.blendTimeCorrection)
                + ((1.0f - animatorInfo.blendFactor) * 1.0f);

            UpdateAnimationNormalizedTime(
                ref normalizedTime,
                ref stopped,
                ref gpuEcsAnimatorEventBuffer,
                animatorInfo,
                controlState,
                gpuEcsAnimationEventOccurenceBuffer,
                animationData,
                blendSpeedAdjustment,
                out float transitionToNextFrame,
                out int relativeFrameIndex,
                forPrevious);

            primaryBlendFactor = 1.0f - t;
            primaryTransitionToNextFrame = transitionToNextFrame;
            // Both samples use the same relative frame, so they stay in step.
            primaryFrameIndex = animationData.startFrameIndex + (tempIndex * animationData.nbrOfFramesPerSample) + relativeFrameIndex;
            secondaryBlendFactor = t;
            secondaryTransitionToNextFrame = transitionToNextFrame;
            secondaryFrameIndex = animationData.startFrameIndex + ((tempIndex + 1) * animationData.nbrOfFramesPerSample) + relativeFrameIndex;
        }
    }

    /// <summary>
    /// Clip length assumes 30 baked frames per second, so 31 frames per sample last 1 second. Time
    /// is advanced in seconds and then converted back to normalized time, crossed events are
    /// recorded, and the result is wrapped or clamped into a frame index plus a fraction.
    /// </summary>
    private void UpdateAnimationNormalizedTime(ref float normalizedTime, ref bool stopped,
        ref GpuEcsAnimatorEventBufferElement gpuEcsAnimatorEventBuffer, AnimatorInfo animatorInfo,
        in GpuEcsAnimatorControlStates controlState,
        in List<GpuEcsAnimationEventOccurenceBufferElement> gpuEcsAnimationEventOccurenceBuffer,
        GpuEcsAnimationDataBufferElement animationData, float blendSpeedAdjustment,
        out float transitionToNextFrame, out int relativeFrameIndex, bool forPrevious)
    {
        int animationLastFrameIndex = animationData.nbrOfFramesPerSample - 1;
        float animationLength = animationLastFrameIndex / 30F;

        float currentNormalizedTime = normalizedTime * animationLength;

        if (!stopped)
        {
            currentNormalizedTime += Time.deltaTime * animatorInfo.speedFactor * blendSpeedAdjustment;
        }

        float previousNormalizedTime = normalizedTime;
        normalizedTime = currentNormalizedTime / animationLength;

        // Comparisons are strict and use the time before wrapping. For example, moving from 0.9 to
        // 1.1 records an event at 0.95.
        for (int i = animationData.startEventOccurenceId; i < animationData.startEventOccurenceId + animationData.nbrOfEventOccurenceIds; i++)
        {
            GpuEcsAnimationEventOccurenceBufferElement eventOccurenceBufferElement = gpuEcsAnimationEventOccurenceBuffer[i];
            if (previousNormalizedTime < eventOccurenceBufferElement.eventNormalizedTime && normalizedTime > eventOccurenceBufferElement.eventNormalizedTime)
            {
               
                    // Assigns rather than appends, so when several events are crossed in one step,
                    // the last one in list order remains.
                    gpuEcsAnimatorEventBuffer = new GpuEcsAnimatorEventBufferElement
                    {
                        animationId = animatorInfo.animationID,
                        eventId = eventOccurenceBufferElement.eventId
                    };
                
            }
        }

        // The outgoing clip of a cross-fade, or a non-looping clip without a Start request this
        // call, clamps to 1 and stops. Other clips wrap.
        if (forPrevious || (!animationData.loop && controlState != GpuEcsAnimatorControlStates.Start))
        {
            if (normalizedTime >= 1.0f)
            {
                normalizedTime = 1.0f;
                stopped = true;
            }
        }
        else
        {
            // Removes whole cycles, so 2.3 becomes 0.3, and a long deltaTime stays within the
            // frame range.
            while (normalizedTime >= 1.0f)
            {
                normalizedTime = normalizedTime - 1.0f;
            }
        }

        // Exactly 1 maps to the last frame pair, fully blended to the final frame. With 31 frames
        // that is frame 29 with transition 1, which keeps frameIndex + 1 inside the clip.
        if (normalizedTime == 1.0f)
        {
            relativeFrameIndex = animationLastFrameIndex - 1;
            transitionToNextFrame = 1.0f;
        }
        else
        {
            // For example, with 31 frames and time 0.5: 0.5 × 30 = 15.0, so frame 15 with fraction
            // 0.
            float floatFrameIndex = normalizedTime * animationLastFrameIndex;
            relativeFrameIndex = (int)math.floor(floatFrameIndex);
            transitionToNextFrame = floatFrameIndex - relativeFrameIndex;
        }
    }
}
