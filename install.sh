#!/usr/bin/env bash
# Installs what the game, its build and its tests need on Debian: Mono and libgdiplus (Windows Forms
# and System.Drawing), Debian's OpenTK 1.1 with OpenTK.GLControl, OpenAL Soft, Xvfb with Mesa's
# software OpenGL, and a Japanese font for the text. The .NET SDK is expected on PATH.
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
apt-get update
apt-get install -y --no-install-recommends \
  mono-complete libgdiplus libopentk1.1-cil libopenal1 \
  xvfb xauth libgl1-mesa-dri fonts-ipafont-gothic
