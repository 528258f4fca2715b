// Stand-in for a gamepad, which the game reads for every player and these machines (no pad,
// no uinput) lack.
// Loaded through DOTNET_STARTUP_HOOKS, it plugs four idle virtual controllers into the libSDL2
// that MonoGame has loaded, so GamePad.GetState(PlayerIndex.One..Four).IsConnected is true.
// The game's code is unchanged; a player with a real pad needs none of this.
using System;
using System.Runtime.InteropServices;
using System.Threading;

internal class StartupHook
{
    private const string Sdl = "SDL2";

    [DllImport("libdl.so.2")]
    private static extern IntPtr dlopen(string path, int flags);

    [DllImport(Sdl)]
    private static extern uint SDL_WasInit(uint flags);

    [DllImport(Sdl)]
    private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);

    public static void Initialize()
    {
        new Thread(AttachPads) { IsBackground = true }.Start();
    }

    private static void AttachPads()
    {
        // RTLD_LAZY | RTLD_NOLOAD: only finds the copy MonoGame loaded (matched by its soname), never loads one.
        IntPtr sdl;
        while ((sdl = dlopen("libSDL2-2.0.so.0", 0x1 | 0x4)) == IntPtr.Zero)
            Thread.Sleep(10);
        NativeLibrary.SetDllImportResolver(typeof(StartupHook).Assembly, (name, assembly, path) => name == Sdl ? sdl : IntPtr.Zero);

        // Waits for MonoGame's SDL_Init of the joystick and game controller subsystems.
        const uint joystickAndGameController = 0x200 | 0x2000;
        while (SDL_WasInit(joystickAndGameController) != joystickAndGameController)
            Thread.Sleep(10);

        // SDL 2.32 maps a virtual joystick of type game controller (1) by itself. Attaching takes
        // SDL's joystick lock and queues SDL_JOYDEVICEADDED, which MonoGame's event pump picks up.
        for (int i = 0; i < 4; i++)
            SDL_JoystickAttachVirtual(1, 6, 15, 0);
    }
}
